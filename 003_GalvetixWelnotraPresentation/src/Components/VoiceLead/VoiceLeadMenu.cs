/*
 * Window that edits the active palette's voice-lead settings: mode, reverse direction, lower
 * interval limits, and a lower/upper voice range. Control edits are written to the repository
 * through DbUtils. OnVoiceLeadChanged copies the stored setting back into every control and into
 * the piano range display. Subscription to the stored setting waits until Start has checked the
 * serialized references.
 */
using System;
using System.Collections;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.Utils.Assertions;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.VoiceLead
{
    public class VoiceLeadMenu : ShiftWindow
    {
        [SerializeField] private APLayerSelect layerSelect;
        [SerializeField] private TMP_Dropdown modeDropdown;
        [SerializeField] private Toggle reverseSwitch;
        [SerializeField] private Toggle lowerIntervalLimits;
        [SerializeField] private LetterOctaveSelector lowerSelector;
        [SerializeField] private LetterOctaveSelector upperSelector;
        [SerializeField] private PianoRange pianoRange;

        /// <summary>
        /// True only while OnVoiceLeadChanged is pushing stored values into the controls, so the
        /// control events this triggers are not written back.
        /// </summary>
        private bool _ignoreDbUpdate;
        private bool _initialized;
        private IDisposable _lowerSubscription;
        private IDisposable _upperSubscription;

        protected IEnumerator Start()
        {
            layerSelect.ShouldNotBeNull();
            modeDropdown.ShouldNotBeNull();
            reverseSwitch.ShouldNotBeNull();
            lowerSelector.ShouldNotBeNull();
            upperSelector.ShouldNotBeNull();
            pianoRange.ShouldNotBeNull();
            lowerIntervalLimits.ShouldNotBeNull();
            _initialized = true;
            // OnEnable already ran before Start while _initialized was false, so the first
            // subscription to the stored setting is made here.
            OnEnable();
            _lowerSubscription = lowerSelector.Voice.Subscribe(OnLowerChanged);
            _upperSubscription = upperSelector.Voice.Subscribe(OnUpperChanged);
            modeDropdown.onValueChanged.AddListener(OnModeChanged);
            reverseSwitch.onValueChanged.AddListener(OnReverseSwitchChanged);
            lowerIntervalLimits.onValueChanged.AddListener(OnLowerIntervalLimitsChanged);
            yield return base.Start();
        }

        private void OnEnable()
        {
            if (!_initialized)
                return;
            // OnDisable unsubscribes, so a disabled window gets no updates until it is enabled
            // again.
            Db.Cells.VoiceLead.Subscribe(OnVoiceLeadChanged, true);
        }

        private void OnDisable()
        {
            Db.Cells.VoiceLead.Unsubscribe(OnVoiceLeadChanged);
        }

        private void OnDestroy()
        {
            Db.Cells.VoiceLead.Unsubscribe(OnVoiceLeadChanged);
            modeDropdown.onValueChanged.RemoveListener(OnModeChanged);
            _lowerSubscription?.Dispose();
            _upperSubscription?.Dispose();
            reverseSwitch.onValueChanged.RemoveListener(OnReverseSwitchChanged);
        }

        public void ToAccountMode()
        {
            UpdateFollow(true);
        }

        public void ToPaletteMode()
        {
            UpdateFollow(false);
        }

        private void OnLowerChanged(Voice _)
        {
            if (_ignoreDbUpdate)
                return;
            var lower = lowerSelector.Voice.Value;
            var upper = upperSelector.Voice.Value;
            // Keeps the range ordered. A lower voice above the upper one drags the upper up to it,
            // both are stored, and the upper selector is then moved to match.
            if (lower.Midi > upper.Midi)
                upper = lower;
            DbUtils.UpdateDb(
                (Repository rep) =>
                {
                    var r = rep.ActivePalette.APSetting.VoiceLead.Value.Range;
                    r.Upper = upper;
                    r.Lower = lower;
                });
            upperSelector.Voice.Value = upper;
        }

        private void OnLowerIntervalLimitsChanged(bool _)
        {
            if (_ignoreDbUpdate)
                return;
            DbUtils.UpdateDb(
                (Repository rep) =>
                {
                    var vl = rep.ActivePalette.APSetting.VoiceLead.Value;
                    // Flips the stored flag instead of copying the toggle's bool, so it assumes
                    // the toggle and the store agree; OnVoiceLeadChanged sets isOn from the store
                    // to keep them so.
                    vl.LowerIntervalLimits = !vl.LowerIntervalLimits;
                }
            );
        }

        private void OnModeChanged(int index)
        {
            if (_ignoreDbUpdate)
                return;
            CellTree cellTree = Services.Get<CellTree>();
            // Mode and the reversed flag change in one transaction, and a new mode always resets
            // reversal to false. The dropdown index is cast straight to VoiceLeadMode, so the
            // option order must match the enum.
            cellTree.Transact(() =>
            {
                DbUtils.UpdateDbTransaction(
                    (Repository rep) => { rep.ActivePalette.APSetting.VoiceLead.Value.Mode = (VoiceLeadMode)index; }
                );
                PDb.Cells.VoiceLeadReversed.UpdateTransaction(false);
            });
        }

        private void OnReverseSwitchChanged(bool _)
        {
            if (_ignoreDbUpdate)
                return;
            DbUtils.UpdateDb(
                (Repository rep) =>
                {
                    var vl = rep.ActivePalette.APSetting.VoiceLead.Value;
                    vl.ReverseDirection = !vl.ReverseDirection;
                });
        }

        private void OnUpperChanged(Voice _)
        {
            if (_ignoreDbUpdate)
                return;
            var lower = lowerSelector.Voice.Value;
            var upper = upperSelector.Voice.Value;
            // Mirror of OnLowerChanged: an upper voice below the lower one pulls the lower down to
            // it.
            if (upper.Midi < lower.Midi)
                lower = upper;
            DbUtils.UpdateDb(
                (Repository rep) =>
                {
                    var r = rep.ActivePalette.APSetting.VoiceLead.Value.Range;
                    r.Lower = lower;
                    r.Upper = upper;
                });
            lowerSelector.Voice.Value = lower;
        }

        private void OnVoiceLeadChanged()
        {
            FollowValue<VoiceLeadSetting> vl = Db.Cells.VoiceLead.Value;
            VoiceLeadRange range = vl.Value.Range;
            // Setting the selectors and toggles here fires their change events; the flag makes
            // those handlers return early. The piano range is updated only from this method.
            _ignoreDbUpdate = true;
            layerSelect.SetFollowing(vl.Follow);
            modeDropdown.SetValueWithoutNotify((int)vl.Value.Mode);
            lowerSelector.Voice.Value = range.Lower;
            upperSelector.Voice.Value = range.Upper;
            pianoRange.Lower.Value = range.Lower;
            pianoRange.Upper.Value = range.Upper;
            reverseSwitch.isOn = vl.Value.ReverseDirection;
            lowerIntervalLimits.isOn = vl.Value.LowerIntervalLimits;
            _ignoreDbUpdate = false;
        }

        /// <summary>
        /// Writes the Follow flag of the stored voice-lead value: ToAccountMode sets it and
        /// ToPaletteMode clears it. layerSelect shows the flag through OnVoiceLeadChanged.
        /// </summary>
        private static void UpdateFollow(bool follow)
        {
            DbUtils.UpdateDb(
                (Repository rep) => { rep.ActivePalette.APSetting.VoiceLead.Follow = follow; });
        }
    }
}
