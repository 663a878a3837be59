using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.Controls
{
    /// <summary>
    /// A bar that shows one message at a time (with a close button when the message asks for it); each
    /// message shown gets an id, by which it is hidden again.
    /// </summary>
    public class InfoBar : ContentControl
    {
        private readonly TextBlock _text;
        private readonly Button _close;
        private int _messageId;

        public InfoBar()
        {
            _text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
            _close = new Button { Content = "\u2715", Margin = new Thickness(4) };
            _close.Click += (_, __) => Hide();
            DockPanel.SetDock(_close, Dock.Right);
            var panel = new DockPanel();
            panel.Children.Add(_close);
            panel.Children.Add(_text);
            Content = panel;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>The id of the message shown now; null when none is.</summary>
        public int? CurrentMessageId => Visibility == Visibility.Visible ? _messageId : null;

        public int ShowMessage(InfoBarMessage message)
        {
            _text.Text = message.Message;
            _close.Visibility = message.CloseButton ? Visibility.Visible : Visibility.Collapsed;
            Visibility = Visibility.Visible;
            if (message.Log)
            {
                System.Diagnostics.Trace.TraceInformation(message.Message);
            }

            return ++_messageId;
        }

        /// <summary>Hides the message with the id; without one, whatever is shown.</summary>
        public void Hide(int? messageId = null)
        {
            if (messageId == null || messageId == _messageId)
            {
                Visibility = Visibility.Collapsed;
            }
        }
    }
}
