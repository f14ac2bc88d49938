/*
 * Shows the chord-prefix setting of the selected dashboard entry and cycles it on each button
 * press. The label is refreshed through the base class's selected-entry callback, while a press
 * writes the next value through the database update helper.
 */
using static Galvetix.Welnotra.App.Cells.PDb;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract;
using Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Dashboard
{
    [RequireComponent(typeof(ChordPrefixAvailable))]
    public class ChordPrefixDashboardItem : DashboardItem
    {
        /// <summary>
        /// Button whose click cycles the selected entry's chord prefix; it is wired in Start, so it
        /// must be assigned in the inspector.
        /// </summary>
        [UnityEngine.SerializeField] private Button toggle;

        private void Start()
        {
            toggle.onClick.AddListener(ToggleChordPrefix);
        }

        protected override void HandleSelectedEntryChanged(SettingEntry entry)
        {
            // With no selected entry, or a null setting value, the label falls back to the Letter
            // prefix name.
            var prefix = entry?.Setting.ChordPrefix.Value ?? ChordPrefix.Letter;

            value.text = prefix.Name();
        }

        private void ToggleChordPrefix()
        {
            // Reads the entry from the database selection rather than the displayed one, and does
            // nothing when there is no selection.
            var chordPrefix = GetDbSelectedEntry()?.Setting.ChordPrefix;
            if (chordPrefix != null)
            {
                // The update lambda ignores its repository argument and mutates the captured
                // setting object directly.
                App.DbUtils.UpdateDb(_ =>
                {
                    // Cycle order is None → Letter → Numeral → Solfege → None; any other value
                    // restarts at Letter.
                    chordPrefix.LocalValue = chordPrefix.Value switch
                    {
                        ChordPrefix.None => ChordPrefix.Letter,
                        ChordPrefix.Letter    => ChordPrefix.Numeral,
                        ChordPrefix.Numeral => ChordPrefix.Solfege,
                        ChordPrefix.Solfege => ChordPrefix.None,
                        _                   => ChordPrefix.Letter
                    };

                    // Follow is cleared together with the new LocalValue, the same flag
                    // DeviceManager sets false when a palette is chosen.
                    chordPrefix.Follow = false;
                });
            }
        }
    }
}
