using System.Collections.Generic;
using System.IO.Abstractions;
using UiPath.Studio.App.Desktop.LocalizationResources;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// A new folder's name must not be taken in its location by a folder or a file. Arguments: the
    /// name and the location.
    /// </summary>
    public class NewFolderValidationRules : ValidationRule
    {
        private readonly IFileSystem _fileSystem;

        public NewFolderValidationRules(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>The same rule, for a dialog that hands in its validator too (the check is quick, it needs none).</summary>
        public NewFolderValidationRules(IFileSystem fileSystem, IAsyncValidator asyncValidator)
            : this(fileSystem)
        {
        }

        public override IValidationResult ApplyRule(Dictionary<string, object> propertiesValues)
        {
            var name = GetArgument(propertiesValues, 0) as string;
            var location = GetArgument(propertiesValues, 1) as string;
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(location))
            {
                return ValidationResult.EmptyResult;
            }

            var path = _fileSystem.Path.Combine(location, name);
            return _fileSystem.Directory.Exists(path) || _fileSystem.File.Exists(path)
                ? ValidationResult.Error(strings.Validation_FolderExists)
                : ValidationResult.EmptyResult;
        }
    }
}
