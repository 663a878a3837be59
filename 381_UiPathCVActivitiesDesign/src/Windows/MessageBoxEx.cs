using System.Linq;
using System.Windows;

namespace UiPath.CV.Activities.Design.Windows
{
    /// <summary>
    /// A message box that may be asked for from any thread: it is shown on the application's UI
    /// thread, over the application's active window.
    /// </summary>
    public static class MessageBoxEx
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            var application = Application.Current;
            if (application == null)
            {
                return MessageBox.Show(messageBoxText, caption, button, icon);
            }

            return application.Dispatcher.Invoke(() =>
            {
                var owner = application.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive);
                return owner == null
                    ? MessageBox.Show(messageBoxText, caption, button, icon)
                    : MessageBox.Show(owner, messageBoxText, caption, button, icon);
            });
        }
    }
}
