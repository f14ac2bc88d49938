/*
 * Lists a chord item for each chord in Data.FilteredChords, filters that list by voice count, by
 * chosen chord members or by a show-all mode, and mirrors the selected entry and key into a
 * quality circle with optional listen playback. Start builds the items and wires the buttons,
 * waits a second before wiring the scale button, then subscribes to the Key, SelectedEntry, Pro
 * and LastSelectedCymatic cells. The three filters exclude each other: choosing one resets the
 * others' state before FilterChordQualities reapplies visibility and order. Without Pro, the
 * filter buttons are disabled and show-all lists only ninth and eleventh chords.
 */
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.VoicingGenerator;
using Galvetix.Welnotra.Presentation.Layout;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.ChordQuality
{
    public class ChordQualityWindow : ShiftWindow
    {
        [SerializeField] private GameObject qualityCircleArea;
        [SerializeField] private TMP_Text selectedQuality;
        [SerializeField] private GameObject chordQualityListItemPrefab;
        [SerializeField] private FlexibleGridLayout qualityList;
        [SerializeField] private QualityCircle qualityCircle;
        [SerializeField] private GameObject demoChordQuality;
        [SerializeField] private ListenButton listenButton;
        [SerializeField] private Button scaleButton;
        [SerializeField] private TMP_Text scaleDisplay;
        [SerializeField] private GameObject scaleWindow;
        [SerializeField] private SelectableButton showAllButton;
        [SerializeField] private SelectableButton[] voiceCountButtons;
        [SerializeField] private SelectableButton[] chordMemberButtons;
        
        /// <summary>
        /// Layer to switch back to on Close; Layer.Any means none, and the value returns to Any
        /// once it has been applied.
        /// </summary>
        public Layer RestoreToLayerOnClose { get; set; } = Layer.Any;
        /// <summary>
        /// One item per filtered chord, created in Start and never removed; filtering only toggles
        /// their active state.
        /// </summary>
        private readonly List<ChordQualityListItem> _chordQualityListItems = new List<ChordQualityListItem>();
        private readonly List<ChordQualityListItem> _additionalChordQualityListItems = new List<ChordQualityListItem>();
        /// <summary>
        /// Chord-member values picked via button index; a chord stays visible only if every value
        /// here appears among its interval offsets.
        /// </summary>
        private readonly List<int> _selectedChordMembers = new List<int>();
        
        private bool _initialized = false;
        /// <summary>
        /// 0 means no voice-count filter; otherwise only chords with exactly this many notes are
        /// shown.
        /// </summary>
        private int _selectedVoiceCount = 0;
        /// <summary>
        /// Cleared by OpenScaleMenu so the next Close keeps RestoreToLayerOnClose; that Close sets
        /// it back to true.
        /// </summary>
        private bool _changeLayerOnClose = true;

        private IEnumerator Start()
        {
            Destroy(demoChordQuality);
            foreach (var chord in Data.FilteredChords)
            {
                var chordQualityListItem = ChordQualityListItem.Create(chordQualityListItemPrefab, qualityList.transform, chord);
                chordQualityListItem.clicked.AddListener(OnChordQualityListItemClicked);
                _chordQualityListItems.Add(chordQualityListItem);   
            }

            foreach (var voiceCountButton in voiceCountButtons)
            {
                voiceCountButton.onClick.AddListener(OnVoiceCountClicked);
            }
            
            foreach (var chordMemberButton in chordMemberButtons)
            {
                chordMemberButton.onClick.AddListener(OnChordMemberClicked);
            }
            
            showAllButton.onClick.AddListener(OnShowAllClicked);
            listenButton.onClick.AddListener(OnListenButtonClicked);

            // Until this wait ends, _initialized is false, so Unity's own OnEnable subscribes to
            // nothing and the scale button has no listener.
            yield return new WaitForSeconds(1);
            scaleButton.onClick.AddListener(OpenScaleMenu);
            
            _initialized = true;
            // Called by hand because Unity's OnEnable already ran before _initialized became true.
            OnEnable();
            SelectVoiceCountOfSelectedEntry();
            yield return base.Start();
        }

        private void OnEnable()
        {
            // Subscriptions start only after Start has created the items and wired the buttons.
            if (_initialized)
            {
                App.Cells.Db.Cells.Key.Subscribe(KeyChanged, true);
                App.Cells.PDb.Cells.SelectedEntry.Subscribe(SelectedEntryChanged, true);
                App.Cells.Db.Cells.Pro.Subscribe(OnProChanged, true);
                App.Cells.PDb.Cells.LastSelectedCymatic.Subscribe(LastSelectedCymaticChanged, true);
            }
        }

        private void OnDisable()
        {
            App.Cells.Db.Cells.Key.Unsubscribe(KeyChanged);
            App.Cells.PDb.Cells.SelectedEntry.Unsubscribe(SelectedEntryChanged);
            App.Cells.Db.Cells.Pro.Unsubscribe(OnProChanged);
            App.Cells.PDb.Cells.LastSelectedCymatic.Unsubscribe(LastSelectedCymaticChanged);
        }

        private void OnDestroy()
        {
            App.Cells.Db.Cells.Key.Unsubscribe(KeyChanged);
            App.Cells.PDb.Cells.SelectedEntry.Unsubscribe(SelectedEntryChanged);
            App.Cells.Db.Cells.Pro.Unsubscribe(OnProChanged);
            App.Cells.PDb.Cells.LastSelectedCymatic.Unsubscribe(LastSelectedCymaticChanged);
        }

        /// <summary>
        /// Example: with RestoreToLayerOnClose set to some layer and the flag true, that layer is
        /// applied, the property resets to Any, and the method returns. If the scale menu was
        /// opened first, the flag is false, so the layer is kept for a later Close and the flag is
        /// reset instead.
        /// </summary>
        public override void Close()
        {
            base.Close();

            if (_changeLayerOnClose && RestoreToLayerOnClose is not Layer.Any)
            {
                App.Cells.PDb.UpdateActiveLayer(l => l.SetLayer(RestoreToLayerOnClose));
                RestoreToLayerOnClose = Layer.Any;
                return;
            }

            _changeLayerOnClose = true;
        }

        public void OpenScaleMenu()
        {
            // Cleared before opening the scale window so that a Close run while switching windows
            // leaves the stored layer untouched.
            _changeLayerOnClose = false;
            CWindowManager.Instance.OpenWindow(scaleWindow, 0f, 0.98f);
        }

        /// <summary>
        /// Array positions are fixed: while 9 is selected, chordMemberButtons[1] cannot be pressed,
        /// and likewise 11 blocks [3], 13 blocks [5], 2 blocks [7], 4 blocks [8] and 6 blocks [9].
        /// Deselecting the value enables the button again. The array must hold at least ten
        /// buttons.
        /// </summary>
        private void DisableDuplicateChordMembers()
        {
            chordMemberButtons[1].Interactable = !_selectedChordMembers.Contains(9);
            chordMemberButtons[3].Interactable = !_selectedChordMembers.Contains(11);
            chordMemberButtons[5].Interactable = !_selectedChordMembers.Contains(13);
            chordMemberButtons[7].Interactable = !_selectedChordMembers.Contains(2);
            chordMemberButtons[8].Interactable = !_selectedChordMembers.Contains(4);
            chordMemberButtons[9].Interactable = !_selectedChordMembers.Contains(6);
        }

        private void FilterChordQualities()
        {
            // Precedence per item: show-all wins, then a nonzero voice count, then chord members.
            // An empty member list makes All true, so every item shows.
            foreach (var listItem in _chordQualityListItems)
            {
                if (showAllButton.Selected)
                {
                    // Pro shows every chord; otherwise only Ninth and Eleventh types.
                    if (App.Cells.Db.Cells.Pro.Value)
                    {
                        listItem.gameObject.SetActive(true);
                        continue;
                    }

                    listItem.gameObject.SetActive(listItem.Chord.Type is 
                        ChordType.Eleventh or ChordType.Ninth);
                    continue;
                }
                
                if (_selectedVoiceCount > 0)
                {
                    listItem.gameObject.SetActive(listItem.Chord.Value.Length == _selectedVoiceCount);
                    continue;   
                }
                
                // A blank circle scale falls back to Ionian, so the intervals can still be
                // computed; they are mapped through Data.IntervalOffsets before matching member
                // values.
                var scale = qualityCircle.scale == Scale.blank ? Scale.ionian : qualityCircle.scale ;
                var intervals = VoicingConverter.ToChordQuality(scale, listItem.Chord, AvoidType.None).Value
                    .Select(x => Data.IntervalOffsets[x]).ToArray();
                listItem.gameObject.SetActive(_selectedChordMembers
                    .All(x => intervals.Contains(x)));
            }

            // Hidden items are sorted too, by chord type and then note count. Sibling indices
            // start at 1, so no item takes the first slot in the grid.
            var sorted = _chordQualityListItems.OrderBy(x => x.Chord.Type)
                .ThenBy(x => x.Chord.Value.Length)
                .ToArray();

            for (var i = 0; i < sorted.Length; i++)
            {
                sorted[i].transform.SetSiblingIndex(i + 1);
            }
        }

        private void KeyChanged()
        {
            // Feeds the new key to the circle, then refreshes the quality label, which reads
            // qualityCircle.key.
            qualityCircle.key = App.Cells.Db.Cells.Key.Value;
            UpdateSelectedQuality();
        }
        
        private void LastSelectedCymaticChanged()
        {
            var lastSelectedCymatic = App.Cells.PDb.Cells.LastSelectedCymatic.Value;
            // Without a last selected cymatic, the scale button is hidden and the display is left
            // as it was.
            scaleButton.gameObject.SetActive(lastSelectedCymatic != null);

            if (lastSelectedCymatic == null)
            {
                return;
            }
            
            var qualityInfo = ChordQualityData.CalculateChordQuality(lastSelectedCymatic, lastSelectedCymatic.Setting.Chord, App.Cells.Db.Cells.Key.Value);
            scaleDisplay.text = $"{qualityInfo.Prefix} {lastSelectedCymatic.Scale.Name()}";
        }

        private void OnChordMemberClicked(int index)
        {
            // Toggles membership: clicking the same member twice adds and then removes it. Any
            // member change clears the voice count and show-all.
            if (!_selectedChordMembers.Contains(index))
            {
                _selectedChordMembers.Add(index);
            }
            else
            {
                _selectedChordMembers.Remove(index);
            }

            UpdateSelectedChordMembersSelection();
            DisableDuplicateChordMembers();
            
            _selectedVoiceCount = 0;
            UpdateSelectedVoiceCountSelection();

            showAllButton.Selected = false;
            FilterChordQualities();
        }

        private void OnChordQualityListItemClicked(Chord chord)
        {
            // The circle is redrawn on every click, but sound plays only when listen is on and the
            // circle area is visible.
            qualityCircle.chord = chord;
            qualityCircle.Draw();

            if (listenButton.Selected && qualityCircleArea.activeSelf)
            {
                listenButton.Play(qualityCircle.DisplayedValue);
            }
        }

        private void OnListenButtonClicked(int a)
        {
            // Turning listen on plays the circle's current value at once; turning it off stops
            // playback.
            listenButton.Selected = !listenButton.Selected;
            
            if (listenButton.Selected)
            {
                listenButton.Play(qualityCircle.DisplayedValue);
                return;
            }
            
            listenButton.StopIfPlaying();
        }

        private void OnProChanged()
        {
            // Without Pro, every filter button is disabled and show-all is forced, which lists
            // only ninth and eleventh chords.
            if (!App.Cells.Db.Cells.Pro.Value)
            {
                foreach (var voiceCountButton in voiceCountButtons)
                {
                    voiceCountButton.Interactable = false;
                }
                
                foreach (var chordMemberButton in chordMemberButtons)
                {
                    chordMemberButton.Interactable = false;
                }
                
                OnShowAllClicked(0);
                return;
            }
            
            // Switching to Pro re-enables the buttons without re-running the filter.
            foreach (var voiceCountButton in voiceCountButtons)
            {
                voiceCountButton.Interactable = true;
            }
            
            foreach (var chordMemberButton in chordMemberButtons)
            {
                chordMemberButton.Interactable = true;
            }
        }

        /// <summary>
        /// Resets both other filters and their button highlights before refiltering.
        /// </summary>
        private void OnShowAllClicked(int a)
        {
            showAllButton.Selected = true;
            
            _selectedChordMembers.Clear();
            UpdateSelectedChordMembersSelection();
            
            _selectedVoiceCount = 0;
            UpdateSelectedVoiceCountSelection();

            FilterChordQualities();
        }

        private void OnVoiceCountClicked(int index)
        {
            _selectedChordMembers.Clear();
            UpdateSelectedChordMembersSelection();
            
            _selectedVoiceCount = index;
            UpdateSelectedVoiceCountSelection();

            showAllButton.Selected = false;
            FilterChordQualities();
        }

        private void SelectedEntryChanged()
        {
            // The voice count is reset only when the selection is cleared or its Id differs from
            // the previous one (a null previous Id counts as different), so edits to the same
            // entry keep the user's filter.
            var selectedEntry = App.Cells.PDb.Cells.SelectedEntry;
            
            if (selectedEntry.Value == null || !selectedEntry.Value.Id.Equals(selectedEntry.PrevValue?.Id))
            {
                SelectVoiceCountOfSelectedEntry();
            }
            
            if (selectedEntry.Value is Cymatic cymatic)
            {
                // The circle area is visible only for a cymatic with a non-blank scale; chord,
                // scale, avoid and cymatic are still copied into the circle either way.
                qualityCircleArea.SetActive(cymatic.Scale != Scale.blank);
                qualityCircle.chord = cymatic.Setting.Chord.Value;
                qualityCircle.scale = cymatic.Scale;
                qualityCircle.avoid = cymatic.Setting.SmartChord.Value.Avoid;
                qualityCircle.Cymatic = cymatic;
                UpdateSelectedQuality();
                return;
            }
            
            // Any selection that is not a cymatic, including none, hides the circle area.
            qualityCircleArea.SetActive(false);
        }

        private void SelectVoiceCountOfSelectedEntry()
        {
            // With no selected entry, the default ninth chord's note count is used. Going through
            // OnVoiceCountClicked also clears the chord members and show-all, then refilters.
            var chordFromSelectedEntry = App.Cells.PDb.Cells.SelectedEntry.Value?.Setting.Chord.Value ??
                                         Data.FindDefaultChord(ChordType.Ninth);
            OnVoiceCountClicked(chordFromSelectedEntry.Value.Length);
        }

        private void UpdateSelectedChordMembersSelection()
        {
            foreach (var chordMemberButton in chordMemberButtons)
            {
                chordMemberButton.Selected = _selectedChordMembers.Contains(chordMemberButton.index);
            }
        }
        
        private void UpdateSelectedQuality()
        {
            // A circle with no chord yet falls back to the default seventh chord.
            var chordQuality =
                ChordQualityData.CalculateChordQuality(
                    App.Cells.PDb.Cells.SelectedEntry.Value, 
                    qualityCircle.chord ?? Data.FindDefaultChord(ChordType.Seventh), 
                    qualityCircle.key);
            
            selectedQuality.text = chordQuality.OriginalDisplayText;
        }
        
        private void UpdateSelectedVoiceCountSelection()
        {
            foreach (var voiceCountButton in voiceCountButtons)
            {
                // Only the button whose index equals _selectedVoiceCount is highlighted, so a
                // count of 0 highlights none.
                voiceCountButton.Selected = voiceCountButton.index == _selectedVoiceCount;
            }
        }
    }
}
