using System.Collections.Generic;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The studio's file and folder dialogs. Each returns true when the user confirms, false when
    /// they cancel and null when the dialog is closed.
    /// </summary>
    public interface IDialogService
    {
        bool? ShowSelectFolderDialog(string title, string selectionPath, out string selectedPath);

        /// <summary>
        /// Asks for files of the offered kinds; <paramref name="selectedOptions"/> is the kind picked.
        /// </summary>
        bool? ShowOpenDialog(string title, IEnumerable<PersistenceOptions> options, out PersistenceOptions selectedOptions, out string[] files, string initialDirectory = null);

        /// <summary>
        /// Asks where to save a file of the offered kinds, starting from <paramref name="initialPath"/>.
        /// </summary>
        bool? ShowSaveDialog(string title, IEnumerable<PersistenceOptions> options, out PersistenceOptions selectedOptions, out string savePath, string initialPath = null);

        /// <summary>Adds a prompter that <see cref="ShowPrompt"/> offers templates to.</summary>
        void RegisterPrompter(UiPath.Studio.Contracts.IPrompter prompter);

        /// <summary>Has the template completed by the first registered prompter it takes; false when none took it.</summary>
        bool ShowPrompt(UiPath.Studio.Contracts.IPromptable promptable);
    }
}

namespace UiPath.Studio.Contracts.Desktop
{
    public static class DialogServiceExtensions
    {
        /// <summary>Asks for a folder, starting from <paramref name="selectionPath"/> (else from <paramref name="rootFolder"/>).</summary>
        public static bool? ShowSelectFolderDialog(this IDialogService dialogService, string rootFolder, string selectionPath, out string selectedPath)
            => dialogService.ShowSelectFolderDialog(null, string.IsNullOrEmpty(selectionPath) ? rootFolder : selectionPath, out selectedPath);

        /// <summary>
        /// Asks for files of the offered kinds; without <paramref name="multiselect"/> at most one file (the first
        /// chosen) comes back.
        /// </summary>
        public static bool? ShowOpenDialog(this IDialogService dialogService, string title, IEnumerable<PersistenceOptions> options,
            out PersistenceOptions selectedOptions, out string[] files, string initialDirectory, bool multiselect)
        {
            var result = dialogService.ShowOpenDialog(title, options, out selectedOptions, out files, initialDirectory);
            if (!multiselect && files != null && files.Length > 1)
            {
                files = new[] { files[0] };
            }

            return result;
        }
    }
}
