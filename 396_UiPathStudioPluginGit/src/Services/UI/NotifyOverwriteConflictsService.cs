/*
 * Shows an error message box listing files that would be overwritten. The given relative paths are
 * resolved against the working directory through the injected file system and joined one per line
 * as the details. The box is shown under the caller's title with a copy-to-clipboard command.
 */
namespace UiPath.Studio.Plugin.Git.Services.UI
{
    using System.Collections.Generic;
    using System.IO.Abstractions;

    using UiPath.Studio.Contracts.Desktop;
    using UiPath.Studio.Plugin.Git.Extensions;
    using UiPath.Studio.Plugin.Git.Interfaces.UI;

    using LocalizationResources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;

    public class NotifyOverwriteConflictsService : INotifyOverwriteConflictsService
    {
        private readonly IFileSystem _fileSystem;

        private readonly IMessageBoxService _messageBoxService;

        public NotifyOverwriteConflictsService(IMessageBoxService messageBoxService,IFileSystem fileSystem)
        {
            _messageBoxService = messageBoxService;
            _fileSystem = fileSystem;
        }

        public void Show(IEnumerable<string> relativePaths, string workingDirectory, string title)
        {
            // The message text is fixed; only the title and the path details vary from call to
            // call.
            _messageBoxService
                .Error(LocalizationResources.OverwriteConflict, title)
                .WithCopyToClipboardCommand()
                .WithDetails(string.Join(System.Environment.NewLine, _fileSystem.GetFullPaths(workingDirectory, relativePaths)))
                .Show();
        }
    }
}
