using UiPath.Studio.Shell.Configuration;
using UiPath.Studio.Shell.ViewModels;

namespace UiPath.Studio.Shell.Services.Interfaces
{
    /// <summary>The shell's own dialogs: each gives true when confirmed, false or null when not.</summary>
    public interface IShellDialogService
    {
        bool? ShowRenameDialog(RenameDialogViewModel viewModel);

        bool? ShowProjectSettingsDialog(ProjectSettingsViewModel viewModel);
    }
}
