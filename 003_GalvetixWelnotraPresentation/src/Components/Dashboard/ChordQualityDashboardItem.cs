/*
 * Shows the selected entry's chord quality and, for cymatics, whether the voicing being heard is
 * an inversion. Start caches the value label's RectTransform and subscribes UpdateUI to the audio
 * state, selected-entry and key cells. OnDestroy disposes that subscription. Each UpdateUI call
 * sets the title, font and text from the computed quality, then runs UpdateInversion, which
 * compares the played voicing's bass with a root-position voicing of the same cymatic. The result
 * of that comparison animates the inversion line and label in or out.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    [UnityEngine.RequireComponent(typeof(Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks.ChordQualityAvailable))]
    public class ChordQualityDashboardItem : Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract.MenuDashboardItem {
        
        public ChordQualityDashboardItem() {}
        [UnityEngine.SerializeField]
        private float animationDuration = 0.25f;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image inversionLine;
        [UnityEngine.SerializeField]
        private TMPro.TMP_Text inversionText;
        [UnityEngine.SerializeField]
        private TMPro.TMP_FontAsset regularFont;
        [UnityEngine.SerializeField]
        private TMPro.TMP_FontAsset musicalFont;
        private Galvetix.Welnotra.StateManagement.CellStructure.Abstract.Stream _audioOrSelectedEntryChanged;
        /// <summary>
        /// Cached in Start and resized by the show and hide tweens. Any code calling HideInversion
        /// or ShowInversion before Start would find it unset.
        /// </summary>
        private UnityEngine.RectTransform _valueTransform;
        protected void Start () {
            _valueTransform = value.GetComponent<UnityEngine.RectTransform>();
            // One disposable stream covers all three cells, so a single Dispose in OnDestroy
            // releases every subscription made here.
            _audioOrSelectedEntryChanged = Galvetix.Welnotra.StateManagement.CellStructure.CellExtensions.SubscribeAll(UpdateUI, true, new Galvetix.Welnotra.StateManagement.CellStructure.Interface.IStream[] {
                Galvetix.Welnotra.App.Cells.Audio.Cells.State,
                Galvetix.Welnotra.App.Cells.PDb.Cells.SelectedEntry,
                Galvetix.Welnotra.App.Cells.Db.Cells.Key
            });
        }
        private void OnDestroy () {
            _audioOrSelectedEntryChanged.Dispose();
            base.OnDestroy();
        }
        protected override void HandleSelectedEntryChanged (Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) {}
        /// <summary>
        /// Collapses the inversion display. The value label's height goes to 90, the line's parent
        /// drops to local Y -25, and the line and its text fade to 0.
        /// </summary>
        private void HideInversion () {
            // Stopping running tweens first keeps a half-finished ShowInversion from fighting
            // these targets.
            StopAnimating();
            Animate(DG.Tweening.DOTweenModuleUI.DOSizeDelta(_valueTransform, new UnityEngine.Vector2(0f, 90f), animationDuration, false), null);
            Animate(DG.Tweening.ShortcutExtensions.DOLocalMoveY(inversionLine.transform.parent, -25f, animationDuration, false), null);
            Animate(DG.Tweening.DOTweenModuleUI.DOFade(inversionLine, 0f, animationDuration), null);
            Animate(DG.Tweening.ShortcutExtensionsTMPText.DOFade(inversionText, 0f, animationDuration), null);
        }
        /// <summary>
        /// Mirror of HideInversion. The label height shrinks to 40, the line's parent returns to Y
        /// 0, and both fade in to full opacity.
        /// </summary>
        private void ShowInversion () {
            StopAnimating();
            Animate(DG.Tweening.DOTweenModuleUI.DOSizeDelta(_valueTransform, new UnityEngine.Vector2(0f, 40f), animationDuration, false), null);
            Animate(DG.Tweening.ShortcutExtensions.DOLocalMoveY(inversionLine.transform.parent, 0f, animationDuration, false), null);
            Animate(DG.Tweening.DOTweenModuleUI.DOFade(inversionLine, 1f, animationDuration), null);
            Animate(DG.Tweening.ShortcutExtensionsTMPText.DOFade(inversionText, 1f, animationDuration), null);
        }
        private void UpdateInversion (Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) {
            Galvetix.Welnotra.Domain.Repository.Models.Cymatic cymatic = entry as Galvetix.Welnotra.Domain.Repository.Models.Cymatic;
            // Only cymatics with a non-blank scale can show an inversion. Anything else falls
            // through to HideInversion at the end.
            if (cymatic != null && cymatic.Scale != Galvetix.Welnotra.Domain.DataStructs.Scale.blank) {
                Galvetix.Welnotra.App.Stores.Audio.States.AudioState state = Galvetix.Welnotra.App.Cells.Audio.Cells.State.Value;
                Galvetix.Welnotra.App.Stores.Audio.States.AudioState previousState = Galvetix.Welnotra.App.Cells.Audio.Cells.State.PrevValue;
                Galvetix.Welnotra.Domain.Repository.Models.APSetting apSetting = Galvetix.Welnotra.App.Cells.Db.Cells.ActivePalette.Value.APSetting;
                Galvetix.Welnotra.Domain.DataStructs.Letter key = apSetting.Key.Value;
                Galvetix.Welnotra.Domain.DataStructs.VoiceLeadMode voiceLeadDirection = Galvetix.Welnotra.App.Cells.PDb.Cells.VoiceLeadDirection.Value;
                Galvetix.Welnotra.Domain.Repository.Values.VoiceLeadSetting voiceLead = apSetting.VoiceLead.Value;
                Galvetix.Welnotra.Domain.Repository.Values.Immutable.Voicing playedVoicing;
                // If the audio state has changed and holds a generated voicing, that is what was
                // just heard. Otherwise a PlayAction is run against the current state with the
                // current voice lead, direction, cymatic and key, and the voicing it generates is
                // used instead.
                if (!object.Equals(previousState, state) && state.Generated != null) {
                    playedVoicing = state.Generated;
                } else {
                    playedVoicing = state.Play(new Galvetix.Welnotra.App.Stores.Audio.Actions.PlayAction(voiceLead, voiceLeadDirection, cymatic, key, false, false)).Generated;
                }
                // Copy of the cymatic's setting pinned to root inversion and default spacing, both
                // with Follow cleared. The voicing generated from it is the reference bass to
                // compare against.
                Galvetix.Welnotra.Domain.Repository.Models.Setting rootSetting = new Galvetix.Welnotra.Domain.Repository.Models.Setting(cymatic.Setting) {
                    Repository = cymatic.Repository,
                    Inversion = { Follow = false, Value = Galvetix.Welnotra.Domain.DataStructs.Inversion.Root },
                    Spacing = { Follow = false, Value = Galvetix.Welnotra.Domain.Repository.Values.Spacing.Default() }
                };
                Galvetix.Welnotra.Domain.Repository.Values.Immutable.Voicing rootVoicing = Galvetix.Welnotra.Domain.VoicingGenerator.VoicingGenerator.Generate(voiceLead, voiceLeadDirection, cymatic, rootSetting, false, key, null).Value.Voicing;
                // Letters are passed through ToCommonEquivalent before comparing, so two letters
                // that map alike count as equal. The inversion shows when the bass notes differ,
                // or when the root voicing is not a rooted chord and its Root differs from the
                // played bass. For example, a played voicing with E at the bottom against a root
                // voicing starting on C shows the label with E's name.
                if (Galvetix.Welnotra.Domain.DataStructs.Data.ToCommonEquivalent(playedVoicing[0].Letter) != Galvetix.Welnotra.Domain.DataStructs.Data.ToCommonEquivalent(rootVoicing[0].Letter)
                    || !rootVoicing.RootedChord && Galvetix.Welnotra.Domain.DataStructs.Data.ToCommonEquivalent(rootVoicing.Root.Letter) != Galvetix.Welnotra.Domain.DataStructs.Data.ToCommonEquivalent(playedVoicing[0].Letter)) {
                    // The label names the played voicing's first note for rooted chords, and its
                    // FirstVoice otherwise.
                    inversionText.text = Galvetix.Welnotra.Domain.DataStructs.LetterExtensions.Name((playedVoicing.RootedChord ? playedVoicing[0] : playedVoicing.FirstVoice).Letter);
                    ShowInversion();
                    return;
                }
            }
            HideInversion();
        }
        private void UpdateUI () {
            Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry selected = Galvetix.Welnotra.App.Cells.PDb.Cells.SelectedEntry.Value;
            // With nothing selected the item keeps whatever it last showed.
            if (selected == null) {
                return;
            }
            var quality = Galvetix.Welnotra.Presentation.Components.ChordQuality.ChordQualityData.CalculateChordQuality(selected, selected.Setting.Chord, Galvetix.Welnotra.App.Cells.Db.Cells.Key.Value, false);
            // A quality with a non-default Type switches the title to "Quality" and the musical
            // font. Otherwise the title reads "Chord" in the regular font.
            title.text = quality.Type != default ? "Quality" : "Chord";
            value.font = quality.Type != default ? musicalFont : regularFont;
            value.text = quality.AvoidDisplayText;
            UpdateInversion(selected);
        }
    }
    
}
