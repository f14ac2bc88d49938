/*
 * Binds a bass settings window to the selected bass: a mode button group, a degree dropdown and a
 * sustain slider with an infinite indicator. Start fills the dropdown, subscribes to the
 * SelectedBass stream and hooks the control callbacks, and OnDestroy unsubscribes. OnBassChanged
 * pushes the stored bass into the controls with _ignoreUpdate raised, so callbacks fired by that
 * push are not written back. Each user edit goes through UpdateDb, which rebuilds the entry's
 * local bass from its current values, applies the single change and clears Follow.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.Components.ShiftButtonGroupComponent;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Bass {
    public class BassSelectionWindow : MonoBehaviour {
        /// <summary>
        /// Degree-to-name map without names that begin with "#"; its values fill the dropdown in
        /// enumeration order and its keys are the only degrees the dropdown can show.
        /// </summary>
        private static readonly Dictionary<Degree, string> _validDegrees = DegreeExtensions.Names
            .Where(v => !v.Value.StartsWith("#"))
            .ToDictionary(kv => kv.Key, kv => kv.Value);

        [SerializeField] private ShiftButtonGroup buttonGroup;

        [SerializeField] private TMP_Dropdown degreeDropdown;

        [SerializeField] private SliderManager sustainSlider;

        [SerializeField] private TMP_Text sustainValueText;

        [SerializeField] GameObject sustainInfinite;

        /// <summary>
        /// Raised only while OnBassChanged writes into the controls, so UpdateDb ignores the change
        /// events those writes trigger.
        /// </summary>
        private bool _ignoreUpdate;

        private void Start() {
            degreeDropdown.options.Clear();
            degreeDropdown.AddOptions(_validDegrees.Values.ToList());

            ((Stream)App.Cells.PDb.Cells.SelectedBass).Subscribe(OnBassChanged, true);

            buttonGroup.activeButtonChanged.AddListener(OnModeSelected);
            degreeDropdown.onValueChanged.AddListener(OnDegreeDropdownChanged);
            sustainSlider.mainSlider.onValueChanged.AddListener(OnSustainChanged);
        }

        private void OnDestroy() {
            ((Stream)App.Cells.PDb.Cells.SelectedBass).Unsubscribe(OnBassChanged);
        }

        private void OnBassChanged() {
            var bassState = App.Cells.PDb.Cells.SelectedBass.Value?.Value;
            if (bassState == null) return;

            _ignoreUpdate = true;

            Degree degree = bassState.Degree;
            // An unlisted degree becomes the first listed degree with the same DegreeValue value,
            // or the first listed degree when none has it.
            if (!_validDegrees.ContainsKey(degree)) {
                var currentValue = Data.DegreeValue[degree];
                degree = _validDegrees.Keys.Where(d => Equals(Data.DegreeValue[d], currentValue))
                    .DefaultIfEmpty(_validDegrees.Keys.First()).First();
            }

            PresentationUtils.UpdateDropdownIndex(degreeDropdown, _validDegrees[degree]);
            buttonGroup.ActiveButton = (int)bassState.Mode;

            // Sustain is stored in percent steps of 10, with 0 meaning infinite; the slider holds
            // sustain / 10, and 0 maps to slider position 90. For example, Sustain 40 gives slider
            // 4, and Sustain 0 gives slider 90 with the infinite indicator shown and the
            // percentage hidden.
            var sustainValue = bassState.Sustain == 0 ? 90f : bassState.Sustain / 10f;
            sustainSlider.mainSlider.SetValueWithoutNotify(sustainValue);
            sustainInfinite.SetActive(bassState.Sustain == 0);
            sustainValueText.gameObject.SetActive(bassState.Sustain != 0);
            sustainValueText.text = $"{bassState.Sustain}%";

            _ignoreUpdate = false;
        }

        private void OnDegreeDropdownChanged(int _) {
            UpdateDb(bass => {
                // The selected option's text is looked up in the full DegreeExtensions.Names map,
                // not the filtered one.
                bass.Degree = PresentationUtils.DropdownValue(degreeDropdown, DegreeExtensions.Names);
            });
        }

        private void OnModeSelected(int index) {
            // The button index is cast straight to BassMode, so the button order must follow the
            // enum values.
            UpdateDb(bass => { bass.Mode = (BassMode)index; });
        }

        private void OnSustainChanged(float value) {
            UpdateDb(bass => {
                // Reverses the mapping in OnBassChanged: slider 90 stores 0 (infinite), and any
                // other value is truncated and scaled, so 4.7 stores 40.
                bass.Sustain = (int)value == 90
                    ? 0
                    : (int)value * 10;
            });
        }

        /// <summary>
        /// Does nothing while _ignoreUpdate is set or when the selected entry has no bass;
        /// otherwise it runs the edit inside a database update.
        /// </summary>
        private void UpdateDb(System.Action<Domain.Repository.Values.Bass> update) {
            if (_ignoreUpdate) return;

            App.DbUtils.UpdateDb(rep => {
                    var bass = App.Cells.PDb.GetDbSelectedEntry(rep)?.Setting.Bass;
                    if (bass == null) return;

                    // Seeds all four local fields from the current values, so fields this edit
                    // does not touch keep their present values rather than older local ones.
                    bass.LocalValue.Enabled = bass.Value.Enabled;
                    bass.LocalValue.Mode = bass.Value.Mode;
                    bass.LocalValue.Degree = bass.Value.Degree;
                    bass.LocalValue.Sustain = bass.Value.Sustain;

                    update(bass.LocalValue);

                    bass.Follow = false;
                }
                , false);
        }
    }
}
