/*
 * A collapsible group header in the portfolio list. A button click reports the group id through
 * onClick, and SetOpen tweens the layout element's preferred height between the closed and open
 * values over a quarter of a second.
 */
using DG.Tweening;
using Galvetix.Welnotra.Presentation.Animation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Universe.User.Portfolio
{
    public class PortfolioGroupUI : Animated
    {
        [SerializeField] private Button button;
        [SerializeField] private LayoutElement element;
        
        [SerializeField] private float closedHeight = 50f;
        [SerializeField] private float openHeight = 390f;
        [SerializeField] public Transform list;
        [SerializeField] public int id;
        
        public UnityEvent<int> onClick;

        private void Start()
        {
            button.onClick.AddListener(() =>
            {
                // Only the id is sent, so the listener decides which groups to open or close.
                onClick?.Invoke(id);
            });
        }

        public void SetOpen(bool open)
        {
            // StopAnimating is called before Animate so that a new open or close request starts
            // from the current height.
            StopAnimating();
            Animate(DOTween.To(() => element.preferredHeight, x => element.preferredHeight = x,
                open ? openHeight : closedHeight, 0.25f));
        }
    }
}
