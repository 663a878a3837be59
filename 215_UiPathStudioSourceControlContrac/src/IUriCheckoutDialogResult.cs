using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Result of the checkout dialog. CreateRemoteSubdirectory chooses whether the repository is
    /// cloned into a subfolder named after the remote repository.
    /// </summary>
    public interface IUriCheckoutDialogResult : ICredentialsDialogResult, IHasLogin, IDialogResult
    {
        /// <summary>
        /// Checkout directory for the repository
        /// </summary>
        string CheckOutDir { get; }

        /// <summary>
        /// Get or set if the repo should be cloned in a subdirectory
        /// with the same name as the remote repo
        /// </summary>
        bool CreateRemoteSubdirectory { get; set; }

        /// <summary>
        /// Gets or sets the url of the repository
        /// </summary>
        string RepositoryUri { get; set; }

        /// <summary>
        /// Gets a value indicating whether credentials which might have previously been acquired
        /// should be used to reach the remote source code provider
        /// </summary>
        bool UseCredentials { get; }
    }
}
