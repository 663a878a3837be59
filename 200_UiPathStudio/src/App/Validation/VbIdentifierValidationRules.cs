using System.Linq;
using UiPath.Studio.App.Desktop.LocalizationResources;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// The rules a Visual Basic identifier (a variable's name) keeps: not blank, and only letters,
    /// digits and '_', not starting with a digit.
    /// </summary>
    public static class VbIdentifierValidationRules
    {
        public static IValidationResult CheckIsEmpty(string name)
            => string.IsNullOrWhiteSpace(name) ? ValidationResult.Error(strings.Validation_NameEmpty) : ValidationResult.EmptyResult;

        /// <summary>A blank name has no invalid characters (CheckIsEmpty reports it).</summary>
        public static IValidationResult HasInvalidCharacters(string name)
            => !string.IsNullOrEmpty(name) && (char.IsDigit(name[0]) || name.Any(c => !char.IsLetterOrDigit(c) && c != '_'))
                ? ValidationResult.Error(strings.Validation_NameInvalidCharacters)
                : ValidationResult.EmptyResult;
    }
}
