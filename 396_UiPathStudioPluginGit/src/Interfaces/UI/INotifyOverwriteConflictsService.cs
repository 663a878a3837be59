/*
 * Declares a notice that lists relative paths under a working directory, shown with a title.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    using System.Collections.Generic;

    public interface INotifyOverwriteConflictsService
    {
        void Show(IEnumerable<string> relativePaths, string workingDirectory, string title);
    }
}
