/*
 * Shows a button that cycles the account-wide degree prefix, visible only while bank edit mode is
 * on. The change is written to the account through the database update helper, and subscribers
 * such as DegreeListButton then redraw.
 */
using static Galvetix.Welnotra.App.Cells.PDb;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Presentation.Animation;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Degrees {
    public class DegreePrefix : Animated {
        [SerializeField] private Button degreePrefix;

        private void Awake() {
            Cells.BankEditMode.Subscribe(OnBankEditModeChanged, true);
            degreePrefix.onClick.AddListener(OnCycleDegreeClicked);
        }

        private void OnDestroy() {
            Cells.BankEditMode.Unsubscribe(OnBankEditModeChanged);
            // Unsubscribes first, then lets the Animated base run its own teardown.
            base.OnDestroy();
        }

        private void OnBankEditModeChanged() {
            degreePrefix.gameObject.SetActive(Cells.BankEditMode.Value);
        }

        private void OnCycleDegreeClicked() {
            App.DbUtils.UpdateDb(rep => {
                var account = rep.Account;
                // Cycle order is None → Numeral → Solfege → Letter → None, and an unknown value
                // restarts at Numeral. This order differs from the dashboard's chord-prefix cycle.
                account.DegreePrefix = rep.Account.DegreePrefix switch {
                    ChordPrefix.None => ChordPrefix.Numeral,
                    ChordPrefix.Numeral => ChordPrefix.Solfege,
                    ChordPrefix.Solfege => ChordPrefix.Letter,
                    ChordPrefix.Letter => ChordPrefix.None,
                    _ => ChordPrefix.Numeral
                };
            });
        }
    }
}
