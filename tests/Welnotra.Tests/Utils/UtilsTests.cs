/*
 * Tests small utilities: Result chaining skips every step after a failure, encryption round-trips
 * with the same password, Wrap folds values into an inclusive range, and combinations come out in
 * input order.
 */
using Galvetix.Welnotra.FunctionalExtensions;
using Galvetix.Welnotra.Utils.Cryptography;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.Permutations;
using Xunit;

namespace Welnotra.Tests.Utils
{
    public class UtilsTests
    {
        [Fact]
        public void ResultStepsRunOnSuccessAndAreSkippedOnFailure()
        {
            // 2 becomes 3; the step guarded by false is skipped; the step guarded by true doubles
            // it to 6.
            var ok = Result.Ok(2).Then(x => x + 1).When(false, x => x * 10).When(true, x => x * 2);
            Assert.True(ok.IsSuccess);
            Assert.Equal(6, ok.Value);

            var calls = 0;
            var failed = Result.Fail<int>("no chord").Then(x => ++calls).When(true, x => ++calls);
            Assert.True(failed.IsFailure);
            Assert.Equal("no chord", failed.Error);
            // A failed result has the default value 0, and its steps never run.
            Assert.Equal(0, failed.Value);
            Assert.Equal(0, calls);
        }

        [Fact]
        public void DecryptGivesTheTextBack()
        {
            var cipher = Cryptography.Encrypt("user:secret", "pass");

            Assert.Equal("user:secret", Cryptography.Decrypt(cipher, "pass"));
        }

        [Fact]
        public void WrapFoldsIntoTheRangeBothWays()
        {
            // The range 0 to 11 holds twelve values: -1 wraps to 11, 12 and 24 to 0, and -13 to
            // 11.
            Assert.Equal(new[] {11, 0, 0, 11}, new[] {MathE.Wrap(-1, 0, 11), MathE.Wrap(12, 0, 11), MathE.Wrap(24, 0, 11), MathE.Wrap(-13, 0, 11)});
        }

        [Fact]
        public void CombinationsKeepOrderAndCoverEveryChoice()
        {
            // The 2-element choices from a, b, c, each keeping the input order.
            Assert.Equal(new[] {"ab", "ac", "bc"},
                System.Linq.Enumerable.Select(Combinations.CombinationsRosettaWoRecursion(new[] {'a', 'b', 'c'}, 2), c => new string(c)));
        }
    }
}
