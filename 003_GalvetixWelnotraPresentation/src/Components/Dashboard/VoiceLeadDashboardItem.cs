/*
 * Toggle item for voice leading that also sets the button's sprite to match the voice-lead mode
 * stored in a shared app cell. The mode cell is subscribed in Awake after the base setup and
 * unsubscribed in OnDestroy before the base teardown. The sprite is set separately from the white
 * or gray tint that the base toggle applies to the same image.
 */
using System;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract;
using Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks;
using UnityEngine;
using UnityEngine.UI;
using Galvetix.Welnotra.Utils.Assertions;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.Dashboard {
    /// <summary>
    /// Unity adds VoiceLeadAvailable when this component is attached and prevents removing it while
    /// this component is present.
    /// </summary>
    [RequireComponent(typeof(VoiceLeadAvailable))]
    public class VoiceLeadDashboardItem : ToggleDashboardItem {
        [SerializeField] private Sprite bestChoice;
        [SerializeField] private Sprite similarUp;
        [SerializeField] private Sprite similarDown;
        [SerializeField] private Sprite obliqueUp;
        [SerializeField] private Sprite obliqueDown;

        protected new void Awake() {
            base.Awake();
            bestChoice.ShouldNotBeNull();
            similarUp.ShouldNotBeNull();
            similarDown.ShouldNotBeNull();
            obliqueUp.ShouldNotBeNull();
            obliqueDown.ShouldNotBeNull();
            
            // Subscribed after base.Awake, so the button reference has already been checked before
            // the handler reads button.image.
            Cells.PDb.Cells.VoiceLeadDirection.Subscribe(VoiceLeadChanged, true);
        }

        protected new void OnDestroy() {
            Cells.PDb.Cells.VoiceLeadDirection.Unsubscribe(VoiceLeadChanged);
            base.OnDestroy();
        }

        protected new void OnValidate() {
            base.OnValidate();
            bestChoice.WarnIfNull( gameObject);
            similarUp.WarnIfNull( gameObject);
            similarDown.WarnIfNull( gameObject);
            obliqueUp.WarnIfNull( gameObject);
            obliqueDown.WarnIfNull( gameObject);
        }

        private void VoiceLeadChanged() {
            var voiceLeadMode = Cells.PDb.Cells.VoiceLeadDirection.Value;
            var image = button.image;
            // Each of the five modes maps to its own serialized sprite. Any other value throws, so
            // adding a VoiceLeadMode needs a new case and sprite field here.
            image.sprite = voiceLeadMode switch {
                VoiceLeadMode.BestChoice => bestChoice,
                VoiceLeadMode.SimilarUp => similarUp,
                VoiceLeadMode.SimilarDown => similarDown,
                VoiceLeadMode.ObliqueUp => obliqueUp,
                VoiceLeadMode.ObliqueDown => obliqueDown,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
