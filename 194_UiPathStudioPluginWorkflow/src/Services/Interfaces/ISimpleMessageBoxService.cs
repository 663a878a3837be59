/*
 * Contract for simple message boxes and file dialogs. It offers a blocking Show that returns a
 * nullable bool, an awaitable ShowAsync, and save-as and open dialogs that return a string.
 */
using System.Threading.Tasks;
using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface ISimpleMessageBoxService
    {
        /// <summary>
        /// Only Show accepts details, and ShowAsync names its parameters caption and buttons
        /// instead of title and button, which matters to callers that use named arguments.
        /// </summary>
        bool? Show(string message, string title = null, MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxButton button = MessageBoxButton.OK, string details = null);

        /// <summary>The same box, shown without blocking the caller.</summary>
        Task<bool?> ShowAsync(string message, string caption = null, MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxButton buttons = MessageBoxButton.OK);
        string ShowSaveAsDialog(string title, string fileDescription, string fileFilter);
        string ShowOpenDialog(string title, string fileDescription, string fileFilter);
    }
}
