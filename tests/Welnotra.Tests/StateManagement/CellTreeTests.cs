/*
 * Tests the reactive cell tree: sinks, cells derived with Map and Join, subscriptions and
 * transactions. Updates made inside a transaction notify subscribers once, after the outermost
 * transaction ends. Derived values read inside a transaction are already current. An update that
 * the cell's equality calls equal is not a change.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Xunit;

namespace Welnotra.Tests.StateManagement
{
    public class CellTreeTests
    {
        [Fact]
        public void ChangesInsideNestedTransactionsReachSubscribersOnceAfterTheOutermost()
        {
            var tree = new CellTree();
            var a = new CellSink<int>(tree, 1);
            var b = new CellSink<int>(tree, 10);
            // sum starts at 1 + 10 = 11.
            var sum = a.Join(b, (x, y) => x + y);
            // A subscriber's own update is a transaction of its own, after which the later
            // subscribers of the first one still see what it changed from.
            var other = new CellSink<int>(tree, 0);
            // This subscriber updates another cell, which runs as its own transaction.
            a.Subscribe(() => other.Update(a.Value));
            var seen = new List<(int, int)>();
            sum.Subscribe(() => seen.Add((sum.Value, sum.PrevValue)));
            var readInside = 0;

            tree.Transact(() =>
            {
                // a becomes 2, then b becomes 20 in a nested transaction, then a becomes 3.
                a.UpdateTransaction(2);
                tree.Transact(() => b.Update(20));
                a.UpdateTransaction(3);
                // Reading sum inside the transaction already gives 3 + 20 = 23, yet no subscriber
                // has run.
                readInside = sum.Value;
                Assert.Empty(seen);
            });

            Assert.Equal(23, readInside);
            // One notification for all three updates, pairing the final 23 with 11 from before the
            // transaction.
            Assert.Equal(new[] { (23, 11) }, seen);
            // a's subscriber ran after the transaction and saw a's final value.
            Assert.Equal(3, other.Value);
            // A transaction that leaves sum alone makes its previous value its current one.
            other.Update(4);
            Assert.Equal(23, sum.PrevValue);
        }

        [Fact]
        public void EqualValuesAreNoChangeUnlessTheEqualityDeniesIt()
        {
            var tree = new CellTree();
            var plain = new CellSink<int>(tree, 1);
            // An equality that always answers false makes every update a change, even to the same
            // value.
            var always = new CellSink<int>(tree, 1, (_, _) => false);
            var parity = plain.Map(v => v % 2);
            int plainCalls = 0, alwaysCalls = 0, parityCalls = 0;
            plain.Subscribe(() => plainCalls++);
            always.Subscribe(() => alwaysCalls++);
            parity.Subscribe(() => parityCalls++);

            plain.Update(1);
            always.Update(1);
            // Going from 1 to 3 is a change for plain, but parity stays 1, so parity's subscriber
            // is not called.
            plain.Update(3);

            // plain counts only the update to 3, always counts its one update, and parity counts
            // none.
            Assert.Equal((1, 1, 0), (plainCalls, alwaysCalls, parityCalls));
        }

        [Fact]
        public void EachDerivedCellIsComputedOnceFromCurrentSources()
        {
            var tree = new CellTree();
            var a = new CellSink<int>(tree, 1);
            var doubled = a.Map(v => v * 2);
            var seen = new List<(int, int)>();
            // The join records each set of inputs it is computed from.
            var both = a.Join(doubled, (x, y) =>
            {
                seen.Add((x, y));
                return x + y;
            });

            a.Update(5);

            // Computed once at creation and once after the update, never from the mixed pair (5,
            // 2).
            Assert.Equal(new[] { (1, 2), (5, 10) }, seen);
            Assert.Equal(15, both.Value);
        }

        [Fact]
        public void SubscribeAllCallsOncePerTransactionUntilDisposed()
        {
            var tree = new CellTree();
            var a = new CellSink<int>(tree, 0);
            var b = new CellSink<bool>(tree, false);
            var calls = 0;
            Stream all = a.SubscribeAll(() => calls++, true, b);

            tree.Transact(() =>
            {
                a.UpdateTransaction(1);
                // Both updates fall in one transaction, so they make a single call.
                b.ToggleTransaction();
            });
            b.Toggle();
            all.Dispose();
            a.Update(2);

            Assert.Equal(3, calls);
            // b was toggled twice, back to false.
            Assert.False(b.Value);
        }

        [Fact]
        public void UnsubscribedAndDisposedCellsHearNoMore()
        {
            var tree = new CellTree();
            var a = new CellSink<int>(tree, 0);
            var mapped = a.Map(v => v + 1);
            var calls = 0;
            void OnChange() => calls++;
            a.Subscribe(OnChange);
            a.Update(1);
            a.Unsubscribe(OnChange);
            mapped.Dispose();
            a.Update(2);

            Assert.Equal(1, calls);
            // After Dispose, mapped no longer follows a: it keeps 2, computed when a was 1,
            // instead of 3.
            Assert.Equal(2, mapped.Value);
        }
    }
}
