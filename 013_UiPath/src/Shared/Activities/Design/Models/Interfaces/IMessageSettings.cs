using System.Windows;

namespace UiPath.Shared.Activities.Design.Models.Interfaces
{
    /// <summary>
    /// Contains all the information that is required for a button to be generated
    /// </summary>
    internal interface IMessageSettings
    {
        /// <summary>
        /// MessageBox default buttons
        /// </summary>
        MessageBoxButton Buttons { get; }

        /// <summary>
        /// Custom buttons information
        /// </summary>
        string[] ButtonLabels { get; }

        /// <summary>
        /// Custom buttons hints
        /// </summary>
        string[] ButtonTooltips { get; }

        /// <summary>
        /// Extended set of button information
        /// </summary>
        MessageBoxButtonInfo[] ButtonsInfo { get; }

        /// <summary>
        /// Gathers the information about the clicked button. For standard buttons it generates them once the creation is done.
        /// If custom buttons are used/passed the responsibility is transferred to the dev to handle the operations
        /// </summary>
        MessageBoxButtonInfo ClickedButton { get; set; }

        /// <summary>
        /// Indicates the <see cref="Window"/> that has to be used for the MessageBox panel/dialog
        /// </summary>
        Window Owner { get; }

        /// <summary>
        /// The message that should be displayed to the user
        /// </summary>
        string Message { get; }

        /// <summary>
        /// If the caption is null or empty then the default title will be setup from the <see cref="Activities.Design.Properties.Resources"/>
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// The selected icon to be displayed. To be noted this has been mapped to the Standard version.
        /// Future mappings will require a switch statement to map values
        /// </summary>
        MessageBoxImage Icon { get; }

        /// <summary>
        /// Gets the message check options
        /// </summary>
        MessageCheckOptions CheckOptions { get; }

        /// <summary>
        /// Specifies the way key events should be handled (via <see cref="UIElement.PreviewKeyDown"/> or via <see cref="UIElement.PreviewKeyUp"/>
        /// </summary>
        KeyHandlingMode KeyHandlingMode { get; }

        /// <summary>
        /// Gets the verification if the copy to clipboard functionality has been enabled
        /// </summary>
        bool EnableCopyToClipboard { get; }

        /// <summary>
        /// Gets/sets the label for the button to copy the message details to the clipboard
        /// </summary>
        string CopyToClipboardLabel { get; }

        /// <summary>
        /// Callback run for the hyperlink in the message. Its bool result goes back to the caller
        /// of the message box.
        /// </summary>
        Func<bool> HyperlinkCallback { get; }
    }
}
