/*
 * Drives an ArrowDashboardItem with left and right buttons. A press computes a stepped index,
 * wraps it with the item's Min and Max, and hands it back through the item's Increment. The item's
 * two availability flags set each button's interactable state. Both flag subscriptions are created
 * in Awake and disposed in OnDestroy. In the editor, validation finds the item on the same object
 * and copies the shared display fields onto it.
 */
using System;
using Galvetix.Welnotra.Utils.MathE;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Galvetix.Welnotra.Utils.Assertions;

namespace Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract
{
    public class GenericArrowDashboardItem : DashboardItem
    {
        [SerializeField] protected ArrowDashboardItem dashboardItem;
        [SerializeField] private Button left;
        [SerializeField] private Button right;
        private IDisposable _leftSub;
        private IDisposable _rightSub;
        
        protected new void Awake() {
            dashboardItem.ShouldNotBeNull();
            left.ShouldNotBeNull();
            right.ShouldNotBeNull();
            
            // A ReactiveProperty emits its current value on subscribe, so both buttons get their
            // initial state here; the handles are kept so OnDestroy can dispose them.
            _leftSub = dashboardItem.LeftAvailable.Subscribe(OnLeftAvailableChanged);
            _rightSub = dashboardItem.RightAvailable.Subscribe(OnRightAvailableChanged);
            
            base.Awake();
        }

        protected new void OnDestroy() {
            _leftSub?.Dispose();
            _rightSub?.Dispose();
            
            base.OnDestroy();
        }

        protected new void OnValidate() {
            // The base validation runs first, so the shared fields are already filled in before
            // CopyFields passes them on.
            base.OnValidate();
            if (dashboardItem == null)
            {
                dashboardItem = GetComponent<ArrowDashboardItem>();
            }
            if (dashboardItem != null) {
                CopyFields(dashboardItem);
            }
            dashboardItem.WarnIfNull( gameObject);
            left.WarnIfNull( gameObject);
            right.WarnIfNull( gameObject);
        }
        
        public void LeftPressed() {
            Increment(Direction.Left);
        }

        public void RightPressed() {
            Increment(Direction.Right);
        }
        
        protected override void HandleSelectedEntryChanged(Domain.Repository.Models.Abstract.SettingEntry entry) {}

        private void Increment(Direction direction) {
            if (dashboardItem != null) {
                var dbI = dashboardItem;
                // Example: index 4, step 2, Left (-1) gives 4 + 2 * -1 = 2, which is then passed
                // through MathE.Wrap with Min and Max.
                var index = dbI.Index() + dbI.Step() * (int)direction;
                dbI.Increment(MathE.Wrap(index, dbI.Min(), dbI.Max()));
            }
        }

        private void OnLeftAvailableChanged(bool isAvailable) {
            UpdateButtonAvailable(left, isAvailable);
        }
        
        private void OnRightAvailableChanged(bool isAvailable) {
            UpdateButtonAvailable(right, isAvailable);
        }

        private static void UpdateButtonAvailable(Button button, bool isAvailable) {
            button.interactable = isAvailable;
        }

        /// <summary>
        /// The underlying values are the signs that Step is multiplied by in Increment.
        /// </summary>
        private enum Direction {
            Left = -1, Right = 1
        }
    }
}
