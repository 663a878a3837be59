/*
 * Code-behind for a callout window that shows a title and content. It closes on Escape or through
 * its OK handler, and it also closes on its own after the timeout when that timeout is a positive
 * number of milliseconds.
 */
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace UiPath.Core.Activities.Element.Actions
{
    /// <summary>
    /// Interaction logic for CalloutWindow.xaml
    /// </summary>
    public partial class CalloutWindow : System.Windows.Window
    {
        private Timer _closeTimer;

        public string CalloutTitle { get; set; }

        public string CalloutContent { get; set; }

        public CalloutWindow(string title, string content, int timeout)
        {
            CalloutTitle = title;
            CalloutContent = content;

            InitializeComponent();

            if (timeout > 0)
            {
                _closeTimer = new Timer(timeout);
                _closeTimer.AutoReset = false;
                _closeTimer.Start();
                // Elapsed runs on a thread-pool thread, so Close is marshalled to the window's
                // dispatcher; AutoReset false makes it fire once.
                _closeTimer.Elapsed += (s, ev) => Dispatcher.Invoke(() => Close());
            }
        }

        private void Callout_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void Callout_ClickOk(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The timer is stopped and disposed on every way of closing, so it cannot fire after the
        /// window is gone.
        /// </summary>
        private void CalloutWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_closeTimer != null)
            {
                _closeTimer.Stop();
                _closeTimer.Dispose();
            }
        }
    }
}
