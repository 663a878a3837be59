using System;
using System.Windows;
using UiPath.Studio.Contracts.Desktop.UserControls.CustomMessageBox;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// A message box being set up: its buttons and their captions, then shown.
    /// </summary>
    public interface IMessageBoxBuilder
    {
        IMessageBoxBuilder WithButtonSet(MessageBoxButton buttons, MessageBoxButtonCaptions captions = null);

        IMessageBoxBuilder WithButtonSet(MessageBoxButton buttons, MessageBoxButtonCaptions captions, MessageBoxButtonImages images);

        IMessageBoxBuilder WithCopyToClipboardCommand();

        IMessageBoxBuilder WithDetails(string details);

        IMessageBoxBuilder WithException(Exception exception, string message = null);

        IMessageBoxBuilder WithImage(MessageBoxImage image);

        IMessageBoxBuilder WithOpenLogsCommand();

        IMessageBoxBuilder WithHeader(string header);

        IMessageBoxBuilder WithSubHeader(string subHeader);

        IMessageBoxBuilder WithUriHandler(MessageBoxUriHandler uriHandler);

        IMessageBoxBuilder WithUrisAsLinks();

        IMessageBoxBuilder WithDefaultResult(MessageBoxResult result);

        IMessageBoxBuilder WithOwner(Window owner);

        /// <summary>The box is owned by the window of the handle (a window of another application domain).</summary>
        IMessageBoxBuilder WithOwnerHandle(IntPtr owner);

        /// <summary>A check box whose state is handed to the callback when one of the given buttons closes the box.</summary>
        IMessageBoxBuilder WithCheckbox(string text, Action<bool?> onClosed, MessageBoxButtonsEnum? forButtons = null, bool isChecked = false);

        IMessageBoxBuilder WithReportCommand();

        /// <summary>Shows the box and waits: true for OK or Yes, false for Cancel or No, null when closed without a choice.</summary>
        bool? Show();
    }

    /// <summary>Captions that replace the buttons' own; null keeps a button's own caption.</summary>
    public class MessageBoxButtonCaptions
    {
        public string Ok { get; set; }

        public string Cancel { get; set; }

        public string Yes { get; set; }

        public string No { get; set; }
    }
}
