/*
 * Asks the user a yes/no question in a native message box owned by the process main window, with
 * Yes as the default button, and reports true only when Yes is chosen.
 */
using UiPath.Shared;
using static UiPath.Shared.NativeMessageBox;

namespace UiPath.Excel.Activities.Design.Common
{
    internal class UserInteractionService : IUserInteractionService
    {
        public bool ShowQuestion(string message, string title)
        {
            var result = NativeMessageBox.Show(message,
                                        MessageBoxOptions.YesIsDefaultButton | MessageBoxOptions.Yes | MessageBoxOptions.No | MessageBoxOptions.Question | MessageBoxOptions.AutoSizeText,
                                        title,
                                        NativeWindow.MainWindowHandle());
            return result == MessageBoxResult.Yes;
        }
    }
}
