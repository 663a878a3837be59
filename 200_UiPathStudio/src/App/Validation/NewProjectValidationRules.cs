using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.App.Desktop.LocalizationResources;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// A new project's name is required and holds none of the characters that a folder name cannot
    /// hold. Arguments: the name's property, then the field's display name (a text, not a property).
    /// </summary>
    public class NewProjectValidationRules : ValidationRule
    {
        public NewProjectValidationRules()
        {
        }

        /// <summary>The same rules, for a dialog that also checks the project's folder (the name's check needs neither).</summary>
        public NewProjectValidationRules(IFileSystem fileSystem, IAsyncValidator asyncValidator)
        {
        }

        public override IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
            => Check(GetArgument(propertiesValues, 0) as string, DisplayName());

        /// <summary>The same check of the named property's value, shown under the property's name.</summary>
        public static IValidationResult CheckProjectName(Dictionary<string, object> propertiesValues, string propertyName)
            => Check(propertiesValues != null && propertiesValues.TryGetValue(propertyName, out var value) ? value as string : null, propertyName);

        private static IValidationResult Check(string name, string displayName)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return ValidationResult.Error(string.Format(strings.Validation_FieldRequired, displayName));
            }

            return name.IndexOfAny(Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\' }).ToArray()) >= 0
                ? ValidationResult.Error(strings.Validation_NameInvalidCharacters)
                : ValidationResult.EmptyResult;
        }

        private string DisplayName() => Arguments.Count > 1 ? Arguments[1] : Arguments.FirstOrDefault();
    }

    /// <summary>
    /// A folder path is required, holds none of the characters that a path cannot hold and is a full
    /// path. Arguments: the path's property, then the field's display name (a text, not a property).
    /// </summary>
    public class PathValidationRules : ValidationRule
    {
        public override IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
        {
            var path = GetArgument(propertiesValues, 0) as string;
            if (string.IsNullOrWhiteSpace(path))
            {
                return ValidationResult.Error(string.Format(strings.Validation_FieldRequired, Arguments.Count > 1 ? Arguments[1] : Arguments.FirstOrDefault()));
            }

            return path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || !Path.IsPathRooted(path)
                ? ValidationResult.Error(strings.Validation_NameInvalidCharacters)
                : ValidationResult.EmptyResult;
        }
    }
}
