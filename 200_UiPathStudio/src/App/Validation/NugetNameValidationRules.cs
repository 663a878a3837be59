using NuGet.Packaging;
using UiPath.Studio.App.Desktop.LocalizationResources;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// A package name must be a valid package id: letters, digits and single '.', '-' or '_' between
    /// them, at most 100 characters.
    /// </summary>
    public static class NugetNameValidationRules
    {
        public static IValidationResult GetNameValidationErrors(string name, string fieldName = null)
        {
            fieldName = fieldName ?? strings.PublishWindow_PublishPackageName;
            if (string.IsNullOrWhiteSpace(name))
            {
                return ValidationResult.Error(string.Format(strings.Validation_FieldRequired, fieldName));
            }

            if (name.Length > PackageIdValidator.MaxPackageIdLength)
            {
                return ValidationResult.Error(string.Format(strings.Validation_FieldTooLong, fieldName, PackageIdValidator.MaxPackageIdLength));
            }

            return PackageIdValidator.IsValidPackageId(name)
                ? ValidationResult.EmptyResult
                : ValidationResult.Error(string.Format(strings.Validation_PackageIdInvalid, fieldName));
        }
    }
}
