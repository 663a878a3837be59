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
        Warning,
        Invalid,

        /// <summary>Valid, with a message to show (such as "saved").</summary>
        Remark,

        // The names other callers give the same outcomes.
        Success = Valid,
        Passed = Valid,
        Error = Invalid,
        Failed = Invalid,
        Failure = Invalid,
        InvalidData = Invalid
    }

    /// <summary>How a validation's message is shown.</summary>
    public enum ValidationSeverity
    {
        Error,
        Warning,
        Information,
        Remark,
        Standard
    }

    public static class ValidationStatusExtensions
    {
        /// <summary>Valid for true, Invalid for false.</summary>
        public static ValidationStatus ToValidationStatus(this bool isValid) => isValid ? ValidationStatus.Valid : ValidationStatus.Invalid;
    }

    public class ValidationResult : IValidationResult
    {
        /// <summary>A valid result with no message.</summary>
        public static IValidationResult EmptyResult { get; } = new ValidationResult(true);

        public ValidationResult(bool isValid, string errorMessage = null)
        {
            IsValid = isValid;
            ErrorMessage = errorMessage;
            Status = isValid ? ValidationStatus.Valid : ValidationStatus.Invalid;
        }

        public ValidationResult(ValidationStatus status, string errorMessage = null)
            : this(status == ValidationStatus.Valid || status == ValidationStatus.Remark, errorMessage)
        {
            Status = status;
        }

        public ValidationResult(ValidationStatus status, ValidationSeverity severity)
            : this(status, null, severity)
        {
        }

        public ValidationResult(ValidationStatus status, string errorMessage, ValidationSeverity severity)
            : this(status, errorMessage)
        {
            Severity = severity;
        }

        /// <summary>A failed result for a validation that could not run.</summary>
        public static ValidationResult InternalErrorResult { get; } = new ValidationResult(ValidationStatus.Invalid, string.Empty);

        public ValidationStatus Status { get; private set; }

        public ValidationSeverity Severity { get; }

        /// <summary>The message a valid result shows (a remark such as "saved").</summary>
        public string SuccessMessage { get; set; }

        public bool IsValid { get; }

        public string ErrorMessage { get; }

        public static ValidationResult Error(string errorMessage) => new ValidationResult(false, errorMessage);

        /// <summary>The message; empty for a valid result.</summary>
        public override string ToString() => ErrorMessage ?? string.Empty;
    }
}
