namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// The outcome of a validation: valid, or not with the message to show.
    /// </summary>
    public interface IValidationResult
    {
        bool IsValid { get; }

        string ErrorMessage { get; }
    }

    /// <summary>
    /// How a validation ended; anything but Valid is shown with its message and fails the check.
    /// </summary>
    public enum ValidationStatus
    {
        Valid,
        Warning
    }

    public class ValidationResult : IValidationResult
    {
        /// <summary>A valid result with no message.</summary>
        public static IValidationResult EmptyResult { get; } = new ValidationResult(true);

        public ValidationResult(bool isValid, string errorMessage = null)
        {
            IsValid = isValid;
            ErrorMessage = errorMessage;
        }

        public ValidationResult(ValidationStatus status, string errorMessage = null)
            : this(status == ValidationStatus.Valid, errorMessage)
        {
        }

        public bool IsValid { get; }

        public string ErrorMessage { get; }

        public static ValidationResult Error(string errorMessage) => new ValidationResult(false, errorMessage);

        /// <summary>The message; empty for a valid result.</summary>
        public override string ToString() => ErrorMessage ?? string.Empty;
    }
}
