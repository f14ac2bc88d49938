/*
 * Sidebar button that stops playback and signals when stopping is possible. A click dispatches a
 * stop-and-reset voice lead action and resets the active expression, both inside one CellTree
 * transaction. Each change to the audio state cell enables or disables the button and starts or
 * ends a looping pulse animation.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Components.Sidebar.Abstract;
using Galvetix.Welnotra.Utils;
using UnityEngine;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using DG.Tweening;
using Galvetix.Welnotra.App.Stores.Audio.States;
using Galvetix.Welnotra.StateManagement.CellStructure;
using TMPro;

namespace Galvetix.Welnotra.Presentation.Components.Sidebar
{
    public class StopSidebarButton : SidebarButton
    {
        /// <summary>
        /// Records whether the looping pulse is running, so repeated state updates neither stack
        /// new endless tweens nor replay the return tweens.
        /// </summary>
        private bool _animating = false;

        protected void Awake()
        {
            base.Awake();
            App.Cells.Audio.Cells.State.Subscribe(OnAudioStateChanged);
        }

        protected void OnDestroy()
        {
            App.Cells.Audio.Cells.State.Unsubscribe(OnAudioStateChanged);
            base.OnDestroy();
        }

        protected override void OnClick()
        {
            Services.Get<CellTree>().Transact(() =>
            {
                App.Cells.Audio.Cells.ActionToDispatch.UpdateTransaction(new App.Stores.Audio.Actions.StopAndResetVoiceLeadAction());
                // Falls back to expression 0 when no cymatic has been selected.
                App.Cells.PDb.Cells.ActiveExpression.UpdateTransaction(App.Cells.PDb.Cells.LastSelectedCymatic.Value?.GetDefaultExpression() ?? 0);
            });
        }

        private void OnAudioStateChanged()
        {
            var state = App.Cells.Audio.Cells.State.Value;
            // True while playing, or after playback when a last played item exists and the voice
            // lead was not reset. For example, Playing false, ResetVoiceLead false and LastPlayed
            // set give true.
            var stoppable = state.Playing || (!state.ResetVoiceLead && state.LastPlayed != null);
            iconButton.button.enabled = stoppable;

            if (stoppable && !_animating)
            {
                _animating = true;
                iconButton.iconImage.color = new Color(1, .4f, .4f);
                // SetLoops(-1) repeats forever; the yoyo scales to 1.1 and back, each leg taking
                // 0.5 seconds.
                Animate(iconButton.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine));
                Animate(iconButton.iconImage.DOColor(new Color(1, .7f, .7f), 1.2f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine));
            }
            else if (!stoppable && _animating)
            {
                _animating = false;
                StopAnimating();
                // After the pulse ends, returns to scale 1 and gray over 0.25 seconds.
                Animate(iconButton.transform.DOScale(Vector3.one, 0.25f));
                Animate(iconButton.iconImage.DOColor(Color.gray, 0.25f));
            }
        }
    }
}
