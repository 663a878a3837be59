/*
 * Turns typed repository text into an escaped absolute URI string, or into an error message when
 * the text is empty or cannot be parsed.
 */
using System;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Shared.ViewModels.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.Validation
{
    public class UriPathValidator : IPathValidator
    {
        public virtual IPathValidationResult Validate(string path)
        {
            // Slashes and spaces are trimmed from both ends, so null, blank or slash-only text
            // gives the empty repository warning.
            var incomingPath = path?.Trim('/', ' ');
            if (string.IsNullOrWhiteSpace(incomingPath))
            {
                return new PathValidationResult
                {
                    Error = Resources.EmptyRepositoryWarning
                };
            }

            try
            {
                var uriBuilder = new UriBuilder(incomingPath);
#pragma warning disable SYSLIB0013 // Type or member is obsolete
                string filteredPath = Uri.EscapeUriString(uriBuilder.Uri.ToString());
#pragma warning restore SYSLIB0013 // Type or member is obsolete
                return new PathValidationResult { FilteredPath = filteredPath };
            }
            catch
            {
                // Any parse failure becomes the invalid URI error.
                return new PathValidationResult
                {
                    Error = Resources.InvalidUriError,
                };
            }
        }
    }
}
