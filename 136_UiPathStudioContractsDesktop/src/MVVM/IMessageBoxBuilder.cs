using System.Windows;

namespace UiPath.Studio.Contracts.Desktop.MVVM
{
    /// <summary>
    /// A message box being set up: its buttons and their captions, then shown.
    /// </summary>
    public interface IMessageBoxBuilder
    {
        IMessageBoxBuilder WithButtonSet(MessageBoxButton buttons, MessageBoxButtonCaptions captions = null);

        /// <summary>Shows the box and waits: true for OK or Yes, false for Cancel or No, null when closed without a choice.</summary>
        bool? Show();
    }

    /// <summary>Captions that replace the buttons' own; null keeps a button's own caption.</summary>
    public class MessageBoxButtonCaptions
    {
        public string Ok { get; set; }

        public string Cancel { get; set; }
    }
}
