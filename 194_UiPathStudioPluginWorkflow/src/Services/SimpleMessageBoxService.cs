using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// The workflow domain's message boxes and file dialogs, shown on its dispatcher. A yes or OK
    /// answer is true, a no is false, anything else (cancel, closed) is null.
    /// </summary>
    internal class SimpleMessageBoxService : MarshalByRefServiceBase, ISimpleMessageBoxServiceProxy
    {
        private readonly IDispatcherService _dispatcherService;

        public SimpleMessageBoxService(IDispatcherService dispatcherService)
        {
            _dispatcherService = dispatcherService;
        }

        public bool? Show(string message, string title = null, MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxButton button = MessageBoxButton.OK, string details = null)
        {
            var text = string.IsNullOrEmpty(details) ? message : message + "\n\n" + details;
            return ToAnswer(MessageBox.Show(text, title ?? string.Empty, button, icon));
        }

        public Task<bool?> ShowAsync(string message, string caption = null, MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxButton buttons = MessageBoxButton.OK)
        {
            return _dispatcherService.InvokeAsync(() => Show(message, caption, icon, buttons));
        }

        /// <summary>The chosen path, or null when the dialog was cancelled.</summary>
        public string ShowSaveAsDialog(string title, string fileDescription, string fileFilter)
            => ShowFileDialog(new SaveFileDialog(), title, fileDescription, fileFilter);

        /// <summary>The chosen path, or null when the dialog was cancelled.</summary>
        public string ShowOpenDialog(string title, string fileDescription, string fileFilter)
            => ShowFileDialog(new OpenFileDialog { CheckFileExists = true }, title, fileDescription, fileFilter);

        private static bool? ToAnswer(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.Yes:
                case MessageBoxResult.OK:
                    return true;
                case MessageBoxResult.No:
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>The filter line of a file dialog: "description|pattern".</summary>
        private static string ToFilter(string fileDescription, string fileFilter) => $"{fileDescription}|{fileFilter}";

        private static string ShowFileDialog(FileDialog dialog, string title, string fileDescription, string fileFilter)
        {
            dialog.Title = title;
            dialog.Filter = ToFilter(fileDescription, fileFilter);
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
