/*
 * Rejects a repository path that is null or made only of slashes and spaces by returning a
 * localized empty-repository error; any other path passes through unchanged as the filtered path.
 */
using System;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Shared.ViewModels.Interfaces;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class BasicPathValidator : IPathValidator
    {
        public virtual IPathValidationResult Validate(string path)
        {
            // Trimming comes first, so input like "/ /" counts as empty, while FilteredPath keeps
            // the untrimmed original.
            if (string.IsNullOrWhiteSpace(path?.Trim('/', ' ')))
            {
                return new PathValidationResult
                {
                    Error = Resources.EmptyRepositoryWarning
                };
            }
            else
            {
                return new PathValidationResult
                {
                    FilteredPath = path
                };
            }
        }
    }
}
