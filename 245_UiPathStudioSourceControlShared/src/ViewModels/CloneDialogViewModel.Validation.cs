/*
 * Validates a checkout folder before cloning and returns an error message, or an empty string when
 * the folder is acceptable.
 */
using System;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;

namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public static class CheckoutDirValidation
    {
        public static string GetCheckoutDirError(IFileSystem fileSystem, string checkoutDir)
        {
            string error = string.Empty;
            // Whitespace-only paths count as empty.
            if (string.IsNullOrWhiteSpace(checkoutDir))
            {
                error = Resources.EmptyCheckoutDirWarning;
                return error;
            }

            // A folder that does not exist passes, since the clone can create it; an existing
            // folder passes only when it is empty.
            if (fileSystem.Directory.Exists(checkoutDir))
            {
                try
                {
                    if (fileSystem.Directory.EnumerateFileSystemEntries(checkoutDir).Any())
                    {
                        error = Resources.CheckoutDirectoryNotEmptyError;
                        return error;
                    }
                }
                catch (Exception)
                {
                    // Any exception while listing the entries is reported as an inaccessible path.
                    error = string.Format(Resources.PathNotAccessible, checkoutDir);
                }
            }

            return error;
        }
    }
}
