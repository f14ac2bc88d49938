using System;
using RSG;
using Xunit;

namespace Welnotra.Tests.Promises
{
    public class PromiseTests
    {
        [Fact]
        public void ThenChainsValuesAndPromisesInOrder()
        {
            var source = new Promise<int>();
            string result = null;
            var finallyRan = false;
            source.Then(x => Promise<string>.Resolved("n" + (x + 1)))
                .Then(s => { result = s; })
                .Then(() => Promise.Resolved())
                .Finally(() => finallyRan = true);
            Assert.Null(result);

            source.Resolve(1);
            Assert.Equal("n2", result);
            Assert.True(finallyRan);
        }

        [Fact]
        public void RejectionSkipsThenHandlersToCatchAndAThrowingHandlerRejects()
        {
            Exception caught = null;
            var skipped = true;
            Promise.Rejected(new InvalidOperationException("a"))
                .Then(() => { skipped = false; })
                .Catch(e => caught = e);
            Assert.IsType<InvalidOperationException>(caught);
            Assert.True(skipped);

            var after = false;
            Promise<int>.Resolved(1)
                .Then(x => { throw new ArgumentException("b"); })
                .Catch(e => caught = e)
                .Then(() => after = true);
            Assert.IsType<ArgumentException>(caught);
            Assert.True(after);
        }

        [Fact]
        public void AllResolvesAfterEveryPromiseAndRejectsOnTheFirstRejection()
        {
            var a = new Promise();
            var b = new Promise();
            var resolved = false;
            Promise.All(a, b).Then(() => resolved = true);
            a.Resolve();
            Assert.False(resolved);
            b.Resolve();
            Assert.True(resolved);

            Exception caught = null;
            var c = new Promise();
            Promise.All(c, new Promise()).Catch(e => caught = e);
            c.Reject(new TimeoutException());
            Assert.IsType<TimeoutException>(caught);
        }
    }
}
