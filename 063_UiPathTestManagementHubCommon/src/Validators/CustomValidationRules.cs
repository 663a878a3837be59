/*
 * Shared string rules for descriptions, names and versions, each pairing a limit with its error
 * code.
 */
using FluentValidation;

namespace UiPath.TestManagementHub.Common.Validators
{
    public static class CustomValidationRules
    {
        public static void ValidateDescription<T>(this IRuleBuilderInitial<T, string> rule) =>
            rule.MaximumLength(5120).WithMessage(ErrorCodes.Validation_Common_Description_Too_Long);

        /// <summary>
        /// NotEmpty rejects null, empty and whitespace-only names. The length message is formatted
        /// with the limit, so the default gives 255 and ValidateName(100) gives 100.
        /// </summary>
        public static void ValidateName<T>(this IRuleBuilderInitial<T, string> rule, int maxLength = 255) =>
            rule.NotEmpty().WithMessage(ErrorCodes.Validation_Common_Name_Blank)
                .MaximumLength(maxLength).WithMessage(string.Format(ErrorCodes.Validation_Common_Name_Too_Long, maxLength));

        public static void ValidateVersion<T>(this IRuleBuilderInitial<T, string> rule) =>
            rule.MaximumLength(255).WithMessage(ErrorCodes.Validation_Common_Version_Too_Long);
    }
}
