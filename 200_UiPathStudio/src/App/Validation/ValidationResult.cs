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

    public class ValidationResult : IValidationResult
    {
        /// <summary>A valid result with no message.</summary>
        public static IValidationResult EmptyResult { get; } = new ValidationResult(true);

        public ValidationResult(bool isValid, string errorMessage = null)
        {
            IsValid = isValid;
            ErrorMessage = errorMessage;
        }

        public bool IsValid { get; }

        public string ErrorMessage { get; }

        public static ValidationResult Error(string errorMessage) => new ValidationResult(false, errorMessage);

        /// <summary>The message; empty for a valid result.</summary>
        public override string ToString() => ErrorMessage ?? string.Empty;
    }
}
