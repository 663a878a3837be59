using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Studio.App.Desktop.LocalizationResources;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// The rules a file or folder name keeps: not empty, and none of the characters that a file
    /// name cannot hold.
    /// </summary>
    public static class FileNameValidationRules
    {
        public static IEnumerable<IValidationRule> GetRules(string propertyName) => CreateRules(propertyName, strings.Validation_NameEmpty);

        /// <summary>The same rules, where an empty name is reported as the field <paramref name="displayName"/> being required.</summary>
        public static IEnumerable<IValidationRule> GetRules(string propertyName, string displayName) =>
            CreateRules(propertyName, string.Format(strings.Validation_FieldRequired, displayName));

        private static IEnumerable<IValidationRule> CreateRules(string propertyName, string emptyMessage)
        {
            yield return new ValidationRule(values => string.IsNullOrWhiteSpace(values[propertyName] as string)
                ? ValidationResult.Error(emptyMessage)
                : ValidationResult.EmptyResult);
            yield return new ValidationRule(values => values[propertyName] is string name && name.IndexOfAny(Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\' }).ToArray()) >= 0
                ? ValidationResult.Error(strings.Validation_NameInvalidCharacters)
                : ValidationResult.EmptyResult);
        }
    }
}
