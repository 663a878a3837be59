using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using UiPath.Studio.App.Desktop.LocalizationResources;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// A file's new name (with its extension) must not be taken in its location by a folder or a file,
    /// unless it is the file's own name in another case. Arguments: the name, the location, the
    /// extension and the file's name before.
    /// </summary>
    public class NewFileValidationRules : ValidationRule
    {
        private readonly IFileSystem _fileSystem;

        public NewFileValidationRules(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public override IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
        {
            var name = GetArgument(propertiesValues, 0) as string;
            var location = GetArgument(propertiesValues, 1) as string;
            var extension = GetArgument(propertiesValues, 2) as string;
            var initialName = GetArgument(propertiesValues, 3) as string;
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(location))
            {
                return ValidationResult.EmptyResult;
            }

            var fileName = name + extension;
            if (string.Equals(fileName, initialName, StringComparison.OrdinalIgnoreCase))
            {
                return ValidationResult.EmptyResult;
            }

            var path = _fileSystem.Path.Combine(location, fileName);
            return _fileSystem.Directory.Exists(path) || _fileSystem.File.Exists(path)
                ? ValidationResult.Error(strings.Validation_FolderExists)
                : ValidationResult.EmptyResult;
        }
    }
}
