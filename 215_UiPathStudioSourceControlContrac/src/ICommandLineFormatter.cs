using System.Security;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Builds the command-line argument strings for a provider's login, check-in and checkout
    /// commands. By default the login password is read from stdin and no password is passed. A
    /// plain-text password appears on the command line only when readPasswordFromStdin is false.
    /// Check-in file and folder lists are optional and default to null.
    /// </summary>
    public interface ICommandLineFormatter
    {
        /// <summary>
        /// Formats the arguments needed for a SourceControlProvider's Login command
        /// </summary>
        /// <param name="repositoryUri">The repository to authenticate for</param>
        /// <param name="user">The username</param>
        /// <param name="readPasswordFromStdin">Optional detail 1: specified if the password needs to be read from stdin. Communication with the commandline tool will be necessary using STDIN and STDOUT.</param>
        /// <param name="password">Optional detail 2: if not interactive, specifies the password directly on the commandline in plain text</param>
        /// <returns>The formatted command line arguments</returns>
        string FormatLoginArguments(string repositoryUri, string user, bool readPasswordFromStdin = true, SecureString password = null);

        /// <summary>
        /// Formats the arguments needed for a SourceControlProvider's Checkin command, as requested by the user.
        /// Contains the message commit that the user has given and any aditional specific details.
        /// </summary>
        /// <param name="commitMessage">The message provided by the user</param>
        /// <param name="files">The files that are the target of the check-in if present</param>
        /// <param name="workingFolder">The working folder if present</param>
        /// <returns>The formatted command line arguments</returns>
        string FormatCheckinArguments(string commitMessage, string[] files = null, string workingFolder = null);

        /// <summary>
        /// Formats the arguments needed for a SourceControlProvider's Checkout/Clone command, as requested by the user.
        /// </summary>
        /// <param name="localFolder">The local folder where the repository should be cloned into</param>
        /// <param name="repositoryUri">The url of the repository. If empty, it will only clone the specified folder.</param>
        /// <returns>The formatted command line arguments</returns>
        string FormatCheckoutArguments(string localFolder, string repositoryUri = null);
    }
}
