using System.Linq;
using UiPath.Studio.App.Desktop.LocalizationResources;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// Checks of a name that becomes a Visual Basic identifier: it is given, and it holds only letters,
    /// digits and underscores, not starting with a digit.
    /// </summary>
    public static class VbIdentifierValidationRules
    {
        public static IValidationResult CheckIsEmpty(string name)
            => string.IsNullOrWhiteSpace(name) ? ValidationResult.Error(strings.Validation_NameEmpty) : ValidationResult.EmptyResult;

        public static IValidationResult HasInvalidCharacters(string name)
            => string.IsNullOrEmpty(name) || char.IsDigit(name[0]) || name.Any(c => !char.IsLetterOrDigit(c) && c != '_')
                ? ValidationResult.Error(strings.Validation_IdentifierInvalidCharacters)
                : ValidationResult.EmptyResult;
    }
}
