using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.App.Desktop.Browser.ViewModels
{
    /// <summary>
    /// A dialog around a browser: OK closes it with the browser's selection.
    /// </summary>
    public class BrowserDialogViewModel : DialogViewModelBase, IDialogResult
    {
        public BrowserDialogViewModel(BrowserViewModel browserViewModel, ICommandFactory commandFactory) : base(commandFactory)
        {
            Browser = browserViewModel;
        }

        public BrowserViewModel Browser { get; }
    }
}
