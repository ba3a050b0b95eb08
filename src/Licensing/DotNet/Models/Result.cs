/*
 * Success-or-failure wrappers returned by the service calls: the base carries a flag and error
 * text, and Result<T> adds a value.
 */
namespace RalveZo.Licensing.DotNet.Models
{
    public class Result
    {
        public bool Success { get; }
        public string Error { get; }

        protected Result(bool success, string error)
        {
            Success = success;
            Error = error;
        }

        public static Result CreateSuccessfulResult()
        {
            // A successful result sets Error to an empty string rather than null, so test Success
            // instead of Error.
            return new Result(true, "");
        }

        public static Result CreateFailedResult(string error)
        {
            return new Result(false, error);
        }
    }

    public class Result<T> : Result
    {
        public T Value { get; }

        private Result(bool success, T value, string error) : base(success, error)
        {
            Value = value;
        }

        public static Result<T> CreateSuccessfulResult(T value)
        {
            return new Result<T>(true, value, "");
        }

        /// <summary>
        /// 'new' hides the base factory, so Result&lt;T&gt;.CreateFailedResult returns the typed
        /// result. Value is default(T), which is null for reference types.
        /// </summary>
        public static new Result<T> CreateFailedResult(string error)
        {
            return new Result<T>(false, default(T), error);
        }
    }
}
