/*
 * Shows a dialog of WPF window type V for a view model and returns it as result type T.
 */
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface ISourceControlWindowFactory
    {
        T ShowDialog<T, V>(DialogViewModelBase vm) where T : class, IDialogResult where V: System.Windows.Window;
    }
}
