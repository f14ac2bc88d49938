/*
 * Abstract contract for a dashboard item stepped through an integer range: subclasses report
 * index, bounds and step, accept a new index, and publish whether each arrow may be used.
 */
using UniRx;

namespace Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract {
    public abstract class ArrowDashboardItem : DashboardItem {
        public BoolReactiveProperty LeftAvailable { get; } = new(false);
        public BoolReactiveProperty RightAvailable { get; } = new(false);
        public abstract void Increment(int newIndex);
        public abstract int Index();
        public abstract int Max();
        public abstract int Min();
        public abstract int Step();
    }
}
