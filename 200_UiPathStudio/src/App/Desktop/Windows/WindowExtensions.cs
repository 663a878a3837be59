using System.Windows;
using UiPath.Studio.Shared.MVVM.Commands.Interfaces;

namespace UiPath.Studio.App.Desktop.Windows
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Shows the window as a dialog with the studio's keyboard commands suspended while it is
        /// open, and restored when it closes (also when it fails); the dialog's result.
        /// </summary>
        public static bool? ShowDialogAndDisableCommands(this Window window, ICommandManager commandManager)
        {
            commandManager.RequestSuspendKeyboardEvents();
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                commandManager.RequestRestoreKeyboardEvents();
            }
        }
    }
}
