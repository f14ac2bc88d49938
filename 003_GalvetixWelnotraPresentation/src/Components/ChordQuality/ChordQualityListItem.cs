/*
 * Shows one chord's quality relative to the selected entry and the current key, highlights itself
 * when that chord is the entry's current chord, and on click raises clicked and writes the chord
 * into the selected entry's setting. Create assigns the chord, renders once, then marks the item
 * initialized and subscribes it to the SelectedEntry and Key cells, so each change re-runs
 * SelectedEntryChanged. OnDisable and OnDestroy unsubscribe both handlers, so hidden or destroyed
 * items stop refreshing.
 */
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using TMPro;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.ChordQuality
{
    public class ChordQualityListItem : MonoBehaviour
    {
        [SerializeField] private TMP_FontAsset regularFont;
        [SerializeField] private TMP_FontAsset musicalFont;
        [SerializeField] private TMP_Text text;
        [SerializeField] private Michsky.UI.Shift.UIManagerImage image;
        
        public ChordQualityData.ChordQuality ChordQuality { get; private set; }
        /// <summary>
        /// Placeholder chord until Create assigns the real one.
        /// </summary>
        public Chord Chord { get; private set; } = Data.FindDefaultChord(ChordType.Seventh);
        public UnityEvent<Chord> clicked = new UnityEvent<Chord>();
        
        private bool _initialized = false;

        /// <summary>
        /// Create calls SelectedEntryChanged itself before setting _initialized, so the first
        /// enable after instantiation skips subscribing and Create subscribes instead; later
        /// enables subscribe and refresh at once.
        /// </summary>
        private void OnEnable()
        {
            if (_initialized)
            {
                App.Cells.PDb.Cells.SelectedEntry.Subscribe(SelectedEntryChanged, true);
                App.Cells.Db.Cells.Key.Subscribe(SelectedEntryChanged, true); 
            }
        }
        
        private void OnDisable()
        {
            App.Cells.PDb.Cells.SelectedEntry.Unsubscribe(SelectedEntryChanged);
            App.Cells.Db.Cells.Key.Unsubscribe(SelectedEntryChanged); 
        }
        
        private void OnDestroy()
        {
            App.Cells.PDb.Cells.SelectedEntry.Unsubscribe(SelectedEntryChanged);
            App.Cells.Db.Cells.Key.Unsubscribe(SelectedEntryChanged); 
        }

        public static ChordQualityListItem Create(GameObject prefab, Transform parent, Chord chord)
        {
            var listItem = Instantiate(prefab, parent).GetComponent<ChordQualityListItem>();
            listItem.Chord = chord;
            listItem.SelectedEntryChanged();
            listItem._initialized = true;
            // OnEnable already ran inside Instantiate while _initialized was false, so it is
            // called again here to subscribe; an inactive item subscribes only when it is later
            // enabled.
            if (listItem.isActiveAndEnabled)
                listItem.OnEnable();
            return listItem;
        }

        public void OnSelected()
        {
            // Listeners get the chord first; then, inside the repository update, the selected
            // entry's chord setting is set to this chord with Follow turned off.
            clicked.Invoke(Chord);
            App.DbUtils.UpdateDb(rep =>
            {
                var settingEntry = App.Cells.PDb.GetDbSelectedEntry(rep).Setting;
                settingEntry.Chord.Follow = false;
                settingEntry.Chord.Value = Chord;
            });
        }
        
        /// <summary>
        /// The red tint applies only when the chord is both avoided and of Quality type. Active
        /// gives white or, tinted, Lerp(white, red, 0.4) = (1, 0.6, 0.6); inactive gives gray or,
        /// tinted, Lerp(gray, red, 0.2) = (0.6, 0.4, 0.4).
        /// </summary>
        private void ActiveChanged(bool active, bool avoid, bool isQuality)
        {
            if (active)
            {
                image.colorType = Michsky.UI.Shift.UIManagerImage.ColorType.Enabled;
                text.color = avoid && isQuality ? Color.Lerp(Color.white, Color.red, 0.4f) : Color.white;
                return;   
            }
            
            text.color = avoid && isQuality ? Color.Lerp(Color.gray, Color.red, 0.2f) : Color.gray;
            image.colorType = Michsky.UI.Shift.UIManagerImage.ColorType.Disabled;
        }
        
        private void DisplayTextChanged(string displayText)
        {
            text.text = displayText;
        }
        
        private void IsCymaticSettingChanged(bool isCymaticSetting)
        {
            text.font = isCymaticSetting ? musicalFont : regularFont;
        }

        /// <summary>
        /// Recomputes everything from the current SelectedEntry and Key cell values. The item
        /// counts as active when the entry's chord equals this Chord; with no selected entry,
        /// Equals gets null and the item shows inactive unless Chord is null too. Quality-type
        /// chords also switch to the musical font.
        /// </summary>
        private void SelectedEntryChanged()
        {
            var selectedEntry = App.Cells.PDb.Cells.SelectedEntry.Value;
            ChordQuality = ChordQualityData.CalculateChordQuality(selectedEntry, Chord, App.Cells.Db.Cells.Key.Value, true);

            DisplayTextChanged(ChordQuality.OriginalDisplayText);
            ActiveChanged(Equals(selectedEntry?.Setting.Chord.Value, Chord),
                ChordQuality.Avoid, ChordQuality.Type == ChordQualityType.Quality);
            IsCymaticSettingChanged(ChordQuality.Type == ChordQualityType.Quality);
        }
    }
}
