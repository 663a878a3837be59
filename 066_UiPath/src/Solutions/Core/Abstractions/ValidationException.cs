/*
 * Exception that holds validation errors grouped by property name. It can be built from a single
 * error code, from a FluentValidation failure list, or from a prepared error array, and each
 * constructor also builds a readable message.
 */
using FluentValidation.Results;

namespace UiPath.Solutions.Core.Abstractions
{
    public class ValidationException : Exception
    {
        public Dictionary<string, ValidationError[]> Errors { get; } = new();

        public const string NotFoundExceptionMessage = "Not found";

        /// <summary>
        /// The default message is "Not found". The same text becomes both the exception message and
        /// the message of the single error.
        /// </summary>
        public ValidationException(string property, string errorCode, string message = NotFoundExceptionMessage) :
            base(message)
        {
            Errors.Add(property, [new ValidationError(errorCode, message)]);
        }

        public ValidationException(IList<ValidationFailure> errors) : base(BuildErrorMessage(errors))
        {
            // Replaces the initializer's empty dictionary. A failure with a null PropertyName
            // makes ToDictionary throw, because dictionary keys can't be null.
            Errors = errors
                .GroupBy(x => x.PropertyName)
                .ToDictionary(
                    errorGrouping => errorGrouping.Key,
                    errorGrouping => errorGrouping
                        .Select(x => new ValidationError(x.ErrorCode, x.ErrorMessage, x.CustomState))
                        .ToArray()
                );
        }

        public ValidationException(string property, ValidationError[] errors) : base(BuildErrorMessage(errors))
        {
            Errors.Add(property, errors);
        }

        /// <summary>
        /// Example: one failure on Name with message Required and severity Error gives "Validation
        /// failed:" followed by a new line and " -- Name: Required Severity: Error".
        /// </summary>
        private static string BuildErrorMessage(IList<ValidationFailure> errors)
        {
            var arr = errors.Select(
                x => $"{Environment.NewLine} -- {x.PropertyName}: {x.ErrorMessage} Severity: {x.Severity}");
            return "Validation failed: " + string.Join(string.Empty, arr);
        }

        private static string BuildErrorMessage(IList<ValidationError> errors)
        {
            var arr = errors.Select(
                x => $"{Environment.NewLine} -- {x.ErrorCode}: {x.Message}");
            return "Validation failed: " + string.Join(string.Empty, arr);
        }
    }
}
