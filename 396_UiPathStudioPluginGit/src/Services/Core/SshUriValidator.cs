/*
 * Path validator that applies the basic checks first and, only if they pass, rejects anything not
 * in SSH user@host:path form with the shared invalid-URI error.
 */
namespace UiPath.Studio.Plugin.Git.Services.Core
{
    using SourceControl.Shared.ViewModels.Interfaces;

    public class SshUriValidator : BasicPathValidator
    {
        public override IPathValidationResult Validate(string path)
        {
            var validationResult = base.Validate(path);
            // An error from the base check takes precedence; the SSH check replaces only a result
            // that has no error.
            if (string.IsNullOrEmpty(validationResult.Error) && !SshUriUtils.IsSshUri(path))
            {
                validationResult = new PathValidationResult
                                       {
                                           Error = SourceControl.Shared.LocalizationResources.Resources.InvalidUriError
                                       };
            }

            return validationResult;
        }
    }
}
