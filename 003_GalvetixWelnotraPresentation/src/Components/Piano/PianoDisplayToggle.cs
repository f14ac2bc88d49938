/*
 * A button cycles the piano display type stored in the PDb repository, which the Piano listens to,
 * and is visible only while bank edit mode is on.
 */
using System;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.Piano {
    public class PianoDisplayToggle : MonoBehaviour {
        [SerializeField]
        private Button button;

        private void Start() {
            button.onClick.AddListener(ToggleMode);
            Cells.PDb.Cells.BankEditMode.Subscribe(BankEditModeChanged, true);
        }

        private void OnDestroy() {
            Cells.PDb.Cells.BankEditMode.Unsubscribe(BankEditModeChanged);
        }

        private void BankEditModeChanged() {
            // Follows BankEditMode on every change, hiding the button outside edit mode.
            button.gameObject.SetActive(Cells.PDb.Cells.BankEditMode.Value);
        }

        private void ToggleMode() {
            DbUtils.UpdatePDb(rep => {
                // Cycles Pitch → ChordTone → Solfege → Voice → Pitch; any other value jumps to
                // ChordTone. Each change is logged by name.
                rep.PianoDisplayType = rep.PianoDisplayType switch {
                    PianoDisplayType.Pitch => PianoDisplayType.ChordTone,
                    PianoDisplayType.ChordTone => PianoDisplayType.Solfege,
                    PianoDisplayType.Solfege => PianoDisplayType.Voice,
                    PianoDisplayType.Voice => PianoDisplayType.Pitch,
                    _ => PianoDisplayType.ChordTone
                };

                CLogger.Instance.Log("Changed piano display type to " + rep.PianoDisplayType.Name());
            });
        }
    }
}
