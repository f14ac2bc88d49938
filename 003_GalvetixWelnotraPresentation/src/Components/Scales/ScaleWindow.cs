/*
 * Scale picker window. Start builds one list item per scale in Data.ScaleNames and wires list
 * items, the scale family, group buttons and the listen buttons. Group buttons switch between a
 * filtered scale list and the scale-family view. While enabled, it follows the last selected
 * cymatic and the key to refresh the quality circle and its titles. Opening switches the active
 * layer to Cymatic and saves the previous one, which Close restores unless OpenChordMenu passed it
 * on to the chord window. In bank edit mode a BlankCymaticClickedEvent opens this window.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App.Events;
using Galvetix.Welnotra.Domain.DataStructs;
using static Galvetix.Welnotra.Domain.DataStructs.Data;
using Galvetix.Welnotra.Presentation.Components.ChordQuality;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;

using UnityEngine;

using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using TMPro;
using UnityEngine.UI;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.Scales {
    public class ScaleWindow : ShiftWindow {

        [SerializeField]
        private GameObject demoScale;

        [SerializeField]
        private GameObject scaleListItemPrefab;

        [SerializeField]
        private Transform list;

        [SerializeField]
        private GameObject scaleFamilyContainer;

        [SerializeField]
        private ScaleFamily scaleFamily;

        [SerializeField]
        private GameObject scaleListContainer;
        
        
        [SerializeField]
        private GameObject qualityCircleContainer;

        [SerializeField] 
        private QualityCircle qualityCircle;

        [SerializeField]
        private TMP_Text scaleTitle;

        [SerializeField]
        private TMP_Text chordTitle;

        [SerializeField]
        private GameObject chordQualityWindow;

        [SerializeField]
        public ListenButton listenButton;

        [SerializeField]
        private ScaleGroupButton[] scaleGroups;

        [SerializeField]
        private Button selectedScaleButton;

        /// <summary>
        /// Filled once in Start; OnScaleGroupClicked only toggles their visibility.
        /// </summary>
        private readonly List<ScaleListItem> _scaleListItems = new();

        // ReSharper disable once InconsistentNaming
        private bool _initialized;

        /// <summary>
        /// Layer.Any means there is no saved layer to restore.
        /// </summary>
        private Layer _restoreToLayerOnClose = Layer.Any;
        /// <summary>
        /// Set false by OpenChordMenu so the next Close skips the restore; that Close sets it back
        /// to true.
        /// </summary>
        private bool _changeLayerOnClose = true;

        /// <summary>
        /// Created in OnEnable and disposed and nulled in OnDisable, so OnDestroy uses a
        /// null-conditional call.
        /// </summary>
        private Stream _updateQualityCircle;

        private IEnumerator Start() {
            Destroy(demoScale);
            
            scaleFamily.clicked.AddListener(OnScaleClicked);
            
            // Every scale in Data.ScaleNames gets a list item, all sending clicks to the same
            // handler as the scale family.
            foreach (Scale scale in Data.ScaleNames.Keys) {
                var item = ScaleListItem.Create(scaleListItemPrefab, list, scale);
                item.clicked.AddListener(OnScaleClicked);

                _scaleListItems.Add(item);
            }

            foreach (var button in scaleGroups) {
                button.clicked.AddListener(OnScaleGroupClicked);
            }

            listenButton.onClick.AddListener(OnListenButtonClicked);

            selectedScaleButton.onClick.AddListener(OnSelectedScaleClicked);

            EventManager.EventSent += EventManagerOnEventSent;

            _initialized = true;

            // Runs the enable-time setup now that _initialized is true, because Unity's own
            // OnEnable call came too early.
            OnEnable();

            yield return base.Start();
        }

        private void OnSelectedScaleClicked() {
            listenButton.Play(qualityCircle.DisplayedValue, qualityCircle.HighlightedValue);
        }

        private void OnEnable() {
            if (!_initialized)
                return;

            // Refreshes the quality circle whenever the selected cymatic or the key changes.
            _updateQualityCircle = Cells.PDb.Cells.LastSelectedCymatic
                .SubscribeAll(UpdateQualityCircle, true, Cells.Db.Cells.Key);
            
            
            // Set the active layer to scale and store the previous one.
            var activeLayer = Cells.PDb.Cells.ActiveLayer.Value.Layer;
            // If the layer is already Cymatic, the saved layer from the last opening is kept.
            if (activeLayer != Layer.Cymatic) {
                _restoreToLayerOnClose = activeLayer;
                Cells.PDb.UpdateActiveLayer(l => l.SetLayer(Layer.Cymatic));
            }

            // Select scale group button depending on active scale
            var item = Cells.PDb.Cells.LastSelectedCymatic.Value;
            // With no cymatic or a blank scale the ModesOfMajor group is shown. scaleGroups needs
            // a button for every group chosen here, since First throws when none matches.
            ScaleGroup activeGroup = item is null || item.Scale == Scale.blank
                ? ScaleGroup.ModesOfMajor
                : Data.ScaleGroupContaining(item.Scale);
            
            OnScaleGroupClicked(scaleGroups.First(x => x.ScaleGroup == activeGroup));
        }

        private void OnDisable() {
            _updateQualityCircle.Dispose();
            _updateQualityCircle = null;
        }

        private void OnDestroy() {
            // ReSharper disable once ConditionalAccessQualifierIsNonNullableAccordingToAPIContract
            _updateQualityCircle?.Dispose();
            EventManager.EventSent -= EventManagerOnEventSent;
        }

        /// <summary>
        /// Does nothing when no cymatic is selected; otherwise it sets that cymatic's scale to
        /// blank in the Db.
        /// </summary>
        public void ClearScale() {
            var cymaticId = Cells.PDb.Cells.LastSelectedCymatic.Value?.CymaticId;
            if (cymaticId is null)
                return;

            DbUtils.UpdateDb(rep => {
                rep.Cymatics[cymaticId].Scale = Scale.blank;
            }, transaction: false);
        }

        public override void Close() {
            base.Close();

            // Restores the saved layer once and clears it. If the chord menu took over, only the
            // flag is reset.
            if (_changeLayerOnClose && _restoreToLayerOnClose != Layer.Any) {
                Cells.PDb.UpdateActiveLayer(l => l.SetLayer(_restoreToLayerOnClose));
                _restoreToLayerOnClose = Layer.Any;
            }
            else
                _changeLayerOnClose = true;
        }

        public void OpenChordMenu() {
            var chordWindow = chordQualityWindow.GetComponent<ChordQualityWindow>();
            // Passes the layer saved on open to the chord window, and stops this window's next
            // Close from changing the active layer.
            chordWindow.RestoreToLayerOnClose = _restoreToLayerOnClose;
            _changeLayerOnClose = false;

            CWindowManager.Instance.OpenWindow(chordQualityWindow);
        }

        private void EventManagerOnEventSent(IEventData eventData) {
            if (Cells.PDb.Cells.BankEditMode.Value && eventData is BlankCymaticClickedEvent)
                CWindowManager.Instance.OpenWindow(gameObject);
        }

        private void OnListenButtonClicked(int _) {
            // Works as a toggle: selecting plays the circle's displayed and highlighted values,
            // and deselecting stops any playback.
            listenButton.Selected = !listenButton.Selected;

            if (listenButton.Selected)
                listenButton.Play(qualityCircle.DisplayedValue, qualityCircle.HighlightedValue);
            else
                listenButton.StopIfPlaying();
        }

        private void OnScaleClicked(Scale scale) {
            StartCoroutine(UpdateQualityCircleAndPlay(scale));
        }

        private void OnScaleGroupClicked(ScaleGroupButton clicked) {
            foreach (var button in scaleGroups)
                button.Selected = button.ScaleGroup == clicked.ScaleGroup;

            // Other and Symmetrical use the flat list filtered to the group; every other group
            // uses the scale-family view, updated for that group.
            switch (clicked.ScaleGroup) {
                case ScaleGroup.Other:
                case ScaleGroup.Symmetrical:
                    scaleListContainer.SetActive(true);
                    scaleFamilyContainer.gameObject.SetActive(false);
                    qualityCircleContainer.SetActive(Cells.PDb.Cells.LastSelectedCymatic.Value?.Scale !=
                                                     Scale.blank);

                    // now filter list items
                    var valueGroup = Data.ScaleGroups[clicked.ScaleGroup];
                    foreach (var item in _scaleListItems) {
                        // An item stays visible only if its scale appears in the clicked group's
                        // entries.
                        item.gameObject.SetActive(valueGroup.Any(x => x.scale == item.Scale));
                    }
                    break;
                default:
                    scaleListContainer.SetActive(false);
                    scaleFamilyContainer.gameObject.SetActive(true);
                    qualityCircleContainer.SetActive(Cells.PDb.Cells.LastSelectedCymatic.Value?.Scale !=
                                                     Scale.blank);
                    var scaleFamilies =
                        scaleFamilyContainer.GetComponentInChildren<ScaleFamily>();
                    scaleFamilies.UpdateScaleDegrees(clicked.ScaleGroup);
                    break;
            }
        }

        private void UpdateQualityCircle() {
            var cymatic = Cells.PDb.Cells.LastSelectedCymatic.Value;
            if (cymatic is null) {
                qualityCircleContainer.SetActive(false);
                return;
            }

            // The circle takes avoid notes, highlighted chord, key, scale and cymatic from the
            // selection, with chord set to null; it is hidden for a blank scale.
            qualityCircle.avoid = cymatic.Setting.SmartChord.Value.Avoid;
            qualityCircle.chord = null;
            qualityCircle.HighlightedChord = cymatic.Setting.Chord.Value;
            qualityCircle.key = Cells.Db.Cells.Key.Value;
            qualityCircle.scale = cymatic.Scale;
            qualityCircle.Cymatic = cymatic;
            qualityCircleContainer.SetActive(cymatic.Scale != Scale.blank);

            // indicator text
            var usedChord =
                ChordQualityData.CalculateChordQuality(
                    cymatic,
                    cymatic.Setting.Chord.Value,
                    qualityCircle.key);

            chordTitle.text = usedChord.OriginalDisplayText;
            // The scale title joins the chord quality's prefix and the scale name with a space.
            scaleTitle.text = usedChord.Prefix + " " + cymatic.Scale.Name();
        }

        private IEnumerator UpdateQualityCircleAndPlay(Scale scale) {

            // Wait until next update cycle because buttons need time to update selected state
            yield return null;
            
            // Only the preview changes: the circle is redrawn for the clicked scale. Sound plays
            // only if the listen button is on and the circle is visible.
            qualityCircle.scale = scale;
            qualityCircle.Draw();
            
            if (listenButton.Selected && qualityCircleContainer.activeSelf)
                listenButton.Play(qualityCircle.DisplayedValue, qualityCircle.HighlightedValue);
        }
    }
}
