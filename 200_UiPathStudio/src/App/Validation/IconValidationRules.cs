using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using UiPath.Studio.App.Desktop.LocalizationResources;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// A project's icon is a web address or a file that exists; none is also valid. Argument: the icon.
    /// </summary>
    public class IconValidationRules : ValidationRule
    {
        private readonly IFileSystem _fileSystem;

        public IconValidationRules(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public override IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
        {
            var icon = GetArgument(propertiesValues, 0) as string;
            if (string.IsNullOrWhiteSpace(icon)
                || Uri.TryCreate(icon, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                || _fileSystem.File.Exists(icon))
            {
                return ValidationResult.EmptyResult;
            }

            return ValidationResult.Error(strings.Validation_IconNotFound);
        }
    }
}
