using System;

namespace UiPath.Studio.Contracts.Desktop.UserControls.CustomMessageBox
{
    /// <summary>
    /// The images shown on a message box's buttons, by button.
    /// </summary>
    public class MessageBoxButtonImages
    {
        public string Ok { get; set; }

        public string Cancel { get; set; }
    }

    /// <summary>
    /// Handles the link of a message box's text that goes to the address.
    /// </summary>
    public class MessageBoxUriHandler
    {
        public Uri Uri { get; set; }

        public Action UriHandler { get; set; }
    }

    /// <summary>
    /// The buttons of a message box that a check box's state is taken for.
    /// </summary>
    [Flags]
    public enum MessageBoxButtonsEnum
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Yes = 4,
        No = 8
    }
}
