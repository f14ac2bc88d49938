/*
 * Edits the active palette's strum setting. The following state, enabled switch, disabled cover,
 * speed slider and millisecond label mirror the database strum cell, which is subscribed in Awake
 * and released in OnDestroy. User changes go back through DbUtils.UpdateDb, and the database
 * change then refreshes the controls through the subscription. Speed changes are debounced so that
 * a drag writes only its final value.
 */
using System;
using System.Collections;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.Window;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class StrumWindow : ShiftWindow
    {
        [SerializeField] private APLayerSelect apLayerSelect;
        [SerializeField] private SwitchManager enabledSwitch;
        [SerializeField] private SliderManager strumSpeedSlider;
        [SerializeField] private GameObject disabledCover;
    
        [SerializeField] private TMP_Text strumSpeedMS;

        private Coroutine _updateStrumSpeed;

        protected void Awake()
        {
            base.Awake();
        
            strumSpeedSlider.mainSlider.onValueChanged.AddListener(OnStrumSpeedSliderChanged);
            enabledSwitch.OnEvents.AddListener(ToggleEnabled);
            enabledSwitch.OffEvents.AddListener(ToggleEnabled);
            
            Db.Cells.Strum.Subscribe(OnStrumChanged, true);
        }

        private void OnDestroy()
        {
            Db.Cells.Strum.Unsubscribe(OnStrumChanged);
        }
    
        private void OnStrumChanged()
        {
            var strum = Db.Cells.Strum.Value;
        
            apLayerSelect.SetFollowing(strum.Follow);
            enabledSwitch.isOn = strum.Value.Enabled;
            enabledSwitch.UpdateUI();
            disabledCover.SetActive(!strum.Value.Enabled);
            // SetValueWithoutNotify keeps a refresh from the database from starting another
            // debounced write.
            strumSpeedSlider.mainSlider.SetValueWithoutNotify(strum.Value.StrumSpeed);
            strumSpeedMS.text = String.Format("{0}ms", strum.Value.StrumSpeedMS);
        }
    
        /// <summary>
        /// Each change restarts a 0.25 s coroutine, so changes 0.1 s apart cause one write 0.25 s
        /// after the last.
        /// </summary>
        private void OnStrumSpeedSliderChanged(float value)
        {
            if (_updateStrumSpeed != null)
            {
                StopCoroutine(_updateStrumSpeed);
                _updateStrumSpeed = null;
            }

            _updateStrumSpeed = StartCoroutine(UpdateStrumSpeed(value));
        }

        /// <summary>
        /// Both On and Off events flip the stored flag rather than reading the switch, so the
        /// stored value stays the source of truth.
        /// </summary>
        private static void ToggleEnabled()
        {
            DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.Strum.Value.Enabled = !rep.ActivePalette.APSetting.Strum.Value.Enabled);
        }
    
        private IEnumerator UpdateStrumSpeed(float value)
        {
            // The label updates immediately from the slider value, ahead of the delayed database
            // write.
            strumSpeedMS.text = String.Format("{0}ms", Strum.ToMS((int)value));
        
            yield return new WaitForSeconds(0.25f);

            DbUtils.UpdateDb(rep =>
                rep.ActivePalette.APSetting.Strum.Value.StrumSpeed = (int)value);
            _updateStrumSpeed = null;
        }
    }
}
