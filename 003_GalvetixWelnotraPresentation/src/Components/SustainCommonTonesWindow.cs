/*
 * Keeps the include-bass toggle in step with the selected setting's sustain-common-tones value in
 * both directions.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class SustainCommonTonesWindow : MonoBehaviour
    {
        [SerializeField] public Toggle includeBassToggle;

        /// <summary>
        /// Set while the toggle is refreshed from the repository, so the onValueChanged that the
        /// refresh triggers does not write the same value back.
        /// </summary>
        private bool _ignoreUpdate;

        private void Awake()
        {
            includeBassToggle.ShouldNotBeNull();
            
            PDb.Cells.SelectedSetting.Subscribe(OnSelectedSettingChanged, true);
            includeBassToggle.onValueChanged.AddListener(OnToggleChanged);
        }

        private void OnDestroy()
        {
            PDb.Cells.SelectedSetting.Unsubscribe(OnSelectedSettingChanged);
            includeBassToggle.onValueChanged.RemoveListener(OnToggleChanged);
        }

        private void OnSelectedSettingChanged()
        {
            // A selection that is not a Setting, null included, leaves the toggle as it is.
            if (PDb.Cells.SelectedSetting.Value is not Setting setting) return;

            _ignoreUpdate = true;
            includeBassToggle.isOn = setting.SustainCommonTones.Value.IncludeBass;
            _ignoreUpdate = false;
        }

        private void OnToggleChanged(bool includeBass)
        {
            if (_ignoreUpdate) return;

            // When no entry is selected, the null-conditional writes nothing.
            DbUtils.UpdateDb(rep =>
                PDb.GetDbSelectedEntry(rep)?.Setting.SustainCommonTones.SetIncludeBass(includeBass));
        }
    }
}
