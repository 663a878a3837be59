/*
 * Checks a subfolder path typed by the user and normalizes it to a path under the server root.
 * Input may be given with or without the "$/project" prefix. The result is either a filtered path
 * or an error.
 */
using System;
using UiPath.Studio.SourceControl.Shared.ViewModels.Interfaces;
using Microsoft.TeamFoundation.VersionControl.Common;
using UiPath.Studio.SourceControl.Shared;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Tfs
{
    public class TfsProjectSubfolderValidator: IPathValidator
    {
        private readonly string _projectPrefix;
        public TfsProjectSubfolderValidator(string projectName)
        {
            _projectPrefix = VersionControlPath.Combine("$/", projectName);
        }
        public IPathValidationResult Validate(string path)
        {
            var filteredPath = path?.Trim('/', ' ');

            // Empty or blank input means the root and is returned as "/".
            if (string.IsNullOrWhiteSpace(filteredPath))
                return new PathValidationResult { FilteredPath = '/'.ToString() };

            try
            {
                // A path that starts with the project prefix has that prefix stripped, so
                // "$/Proj/Sub" becomes "/Sub".
                if (filteredPath.StartsWith(_projectPrefix))
                    filteredPath = filteredPath.Substring(_projectPrefix.Length);

                // Any other path that starts at a server root, such as one in another project, is
                // rejected.
                if (filteredPath.StartsWith("$/"))
                    return new PathValidationResult { Error = Resources.InvalidUriError };

                var fullpath = VersionControlPath.Combine("$/", filteredPath);
                if (VersionControlPath.IsValidPath(fullpath))
                    return new PathValidationResult { FilteredPath = fullpath.Substring(1) };
            }
            catch (Exception ex)
            {
                // Exceptions from path handling are traced and fall through to the invalid-path
                // result.
                ex.Trace(nameof(TfsProjectSubfolderValidator));
            }

            return new PathValidationResult { Error = Resources.InvalidUriError};
        }
    }
}
