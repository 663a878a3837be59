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
    /// Handles a link of a message box's text.
    /// </summary>
    public class MessageBoxUriHandler
    {
        public Action<Uri> OnUriClicked { get; set; }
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
