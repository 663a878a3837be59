/*
 * Reuses the changes dialog for undo: it relabels the title and the OK button, and after the
 * tree's first refresh it checks exactly the entries whose local paths the caller passed in as
 * selected.
 */
using System.Linq;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;

namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public class UndoDialogViewModel : ChangesDialogViewModel
    {
        private readonly IUndoDialogArgs _undoArgs;

        public UndoDialogViewModel(IUndoDialogArgs args, ChangesDialogViewModelServices services)
            : base(args, services)
        {
            Title = Resources.UndoChangesTitle;
            OkCommandCaption = Resources.Undo;
            Tree.RefreshCompleted += Tree_RefreshCompleted;
            _undoArgs = args;
        }

        private void Tree_RefreshCompleted(object sender, System.EventArgs e)
        {
            // Detached on the first run so that later refreshes do not overwrite the user's own
            // selection.
            Tree.RefreshCompleted -= Tree_RefreshCompleted;

            // A set gives fast path lookups during filtering, and duplicate paths collapse into
            // one entry.
            var selectedChanges = _undoArgs.SelectedChanges.Select(s => s.LocalItemPath).ToHashSet();
            Tree.FilterSelectAll(c => SyncSelectedChanges(c, selectedChanges));
        }

        private bool? SyncSelectedChanges(string path, System.Collections.Generic.ISet<string> selectedChanges)
        {
            // Returns only true or false, never null, so every entry ends up either checked or
            // unchecked.
            return selectedChanges.Contains(path);
        }
    }
}
