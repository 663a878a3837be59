/*
 * Wraps the outcome of a submit as either a result value or an error message. The constructor is
 * private, so instances come only from Fail or Success, and all properties are fixed once built.
 */
using UiPath.TorvaVio.Utils;

namespace UiPath.DocumentUnderstanding.Contracts
{
    public class SubmitOperationResult<T>
    {
        public T SubmitResult { get; }

        public bool IsSuccessful { get; }

        public string ErrorMessage { get; }

        private SubmitOperationResult(T submitResult, bool isSuccessful, string errorMessage)
        {
            SubmitResult = submitResult;
            IsSuccessful = isSuccessful;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// The message goes through Check.NotEmpty first, and SubmitResult is left at default(T),
        /// which is null for reference types.
        /// </summary>
        public static SubmitOperationResult<T> Fail(string errorMessage)
        {
            Check.NotEmpty(errorMessage, nameof(errorMessage));
            return new SubmitOperationResult<T>(default(T), false, errorMessage);
        }

        /// <summary>
        /// Requires a non-null value and sets ErrorMessage to an empty string rather than null.
        /// </summary>
        public static SubmitOperationResult<T> Success(T extractionResult)
        {
            Check.NotNull(extractionResult, nameof(extractionResult));
            return new SubmitOperationResult<T>(extractionResult, true, string.Empty);
        }
    }
}
