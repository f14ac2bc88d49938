using System;

namespace Galvetix.Welnotra.FunctionalExtensions
{
    /// <summary>
    /// Builds results: Ok holds a value, Fail holds the reason.
    /// </summary>
    public static class Result
    {
        public static Result<T> Ok<T>(T value) => new Result<T>(true, value, null);

        public static Result<T> Fail<T>(string error) => new Result<T>(false, default, error);
    }

    /// <summary>
    /// A value or the error that stopped it. Steps chained with Then or When run only on a
    /// success; a failure passes through them unchanged. Value is default on a failure.
    /// </summary>
    public class Result<T>
    {
        public bool IsSuccess { get; }

        public bool IsFailure => !IsSuccess;

        public T Value { get; }

        public string Error { get; }

        internal Result(bool isSuccess, T value, string error)
        {
            IsSuccess = isSuccess;
            Value = value;
            Error = error;
        }

        public Result<T> Then(Func<T, T> step) => IsSuccess ? Result.Ok(step(Value)) : this;

        public Result<T> When(bool condition, Func<T, T> step) => condition ? Then(step) : this;
    }
}
