/*
 * Tests the Store and HistoryStore against two small states. Counter and Name are records whose
 * Reduce returns a changed copy for a matching action and the same instance otherwise. A store
 * holds one state per type, runs each dispatched action through each of them and raises
 * StateChangedEvent. HistoryStore adds undo and redo over those changes.
 */
using System;
using Galvetix.Welnotra.Store;
using Galvetix.Welnotra.Store.History;
using Xunit;

namespace Welnotra.Tests.Store
{
    public class StoreTests
    {
        private record Add(int Amount) : IAction;
        private record Rename(string Name) : IAction;
        private record Ignored : IAction;
        private record BecomeName : IAction;

        /// <summary>
        /// Add makes a copy with the amount added, while BecomeName returns a state of another
        /// type, which the store refuses.
        /// </summary>
        private record Counter(int Count) : IState
        {
            public IState Reduce(IAction action) => action switch
            {
                Add add => this with {Count = Count + add.Amount},
                BecomeName => new Name("counter"),
                _ => this
            };
        }

        private record Name(string Value) : IState
        {
            /// <summary>
            /// Only Rename yields a new state; every other action returns this.
            /// </summary>
            public IState Reduce(IAction action) => action is Rename rename ? this with {Value = rename.Name} : this;
        }

        private class TestStore : Store<TestStore>
        {
            /// <summary>
            /// Get&lt;T&gt; and GetPrevious&lt;T&gt; find a state by its type.
            /// </summary>
            public TestStore() : base(new Counter(0), new Name("")) {}
        }

        private class UndoStore : HistoryStore<UndoStore>
        {
            public UndoStore() : base(new Counter(0)) {}
        }

        [Fact]
        public void DispatchReducesEveryStateAndNotifiesOnlyOnChange()
        {
            var store = new TestStore();
            var changes = 0;
            store.StateChangedEvent += s => changes++;

            store.Dispatch(new Add(2));
            store.Dispatch(new Rename("a"));
            Assert.Equal(2, changes);
            Assert.Equal(2, store.Get<Counter>().Count);
            Assert.Equal("a", store.Get<Name>().Value);
            // GetPrevious gives the Name before its last change, so it is still "".
            Assert.Equal("", store.GetPrevious<Name>().Value);

            // Ignored gets the same instances back from both reducers, so no event is raised.
            store.Dispatch(new Ignored());
            Assert.Equal(2, changes);
        }

        [Fact]
        public void DispatchFromAHandlerIsRefused()
        {
            var store = new TestStore();
            store.StateChangedEvent += s => s.Dispatch(new Add(1));

            // The handler's nested dispatch throws, and the exception comes out of the outer
            // Dispatch.
            Assert.Throws<InvalidOperationException>(() => store.Dispatch(new Add(1)));
            // The outer Add was applied, but the nested one was not.
            Assert.Equal(1, store.Get<Counter>().Count);
        }

        [Fact]
        public void AReducerThatChangesTheStateTypeIsRefused()
        {
            var store = new TestStore();

            Assert.Throws<StateCollection.StateTypeModifiedException>(() => store.Dispatch(new BecomeName()));
            // and the store goes on dispatching.
            store.Dispatch(new Add(1));
            // The failed dispatch left Counter at 0, so one Add yields 1.
            Assert.Equal(1, store.Get<Counter>().Count);
        }

        [Fact]
        public void TransactionAppliesAllActionsAsOneChange()
        {
            var store = new TestStore();
            var seen = new System.Collections.Generic.List<int>();
            store.StateChangedEvent += s => seen.Add(s.Get<Counter>().Count);

            store.DispatchTransaction(new IAction[] {new Add(1), new Add(2), new Rename("b")});

            // The handler runs once and sees the final count, 1 + 2 = 3.
            Assert.Equal(new[] {3}, seen);
            // The previous state is the one from before the transaction, not the 1 in between.
            Assert.Equal(0, store.GetPrevious<Counter>().Count);
            Assert.Equal("b", store.Get<Name>().Value);
        }

        [Fact]
        public void UndoAndRedoStepThroughTheHistory()
        {
            var store = new UndoStore();
            var seen = new System.Collections.Generic.List<int>();
            store.StateChangedEvent += s => seen.Add(s.Get<Counter>().Count);
            store.Dispatch(new Add(1));
            store.Dispatch(new Add(2));
            // The undo history lists earlier counts newest first, behind the current 3.
            Assert.Equal(new[] {1, 0}, System.Linq.Enumerable.Select(store.GetUndoHistory<Counter>(), c => c.Count));

            Assert.True(store.Undo());
            Assert.Equal(1, store.Get<Counter>().Count);
            // Listeners see the undo, and the undone state is the previous one.
            Assert.Equal(new[] {1, 3, 1}, seen);
            Assert.Equal(3, store.GetPrevious<Counter>().Count);
            Assert.True(store.Undo());
            Assert.Equal(0, store.Get<Counter>().Count);
            // Once 0 is reached, there is nothing left to undo.
            Assert.False(store.Undo());

            Assert.True(store.Redo());
            Assert.Equal(1, store.Get<Counter>().Count);
            Assert.Equal(1, seen[^1]);

            // A new dispatch drops what could still be redone.
            store.Dispatch(new Add(5));
            Assert.Equal(6, store.Get<Counter>().Count);
            // Add(5) applied to 1 gives 6 and clears the redo step.
            Assert.False(store.Redo());
        }
    }
}
