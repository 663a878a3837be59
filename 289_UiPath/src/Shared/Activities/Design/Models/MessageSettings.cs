using System;
using System.Windows;
using UiPath.Shared.Activities.Design.Models.Interfaces;

namespace UiPath.Shared.Activities.Design.Models
{
    /// <summary>
    /// What a message box shows: the text, caption, icon and buttons (with their labels, tooltips or full button
    /// infos), an optional check box, and the window that owns it. The button the user clicks is written back.
    /// </summary>
    internal class MessageSettings : IMessageSettings
    {
        public MessageBoxButton Buttons { get; set; } = MessageBoxButton.OK;

        public string[] ButtonLabels { get; set; }

        public string[] ButtonTooltips { get; set; }

        public MessageBoxButtonInfo[] ButtonsInfo { get; set; }

        public MessageBoxButtonInfo ClickedButton { get; set; }

        public Window Owner { get; set; }

        public string Message { get; set; }

        public string Caption { get; set; }

        public MessageBoxImage Icon { get; set; }

        public MessageCheckOptions CheckOptions { get; set; }

        public KeyHandlingMode KeyHandlingMode { get; set; }

        public bool EnableCopyToClipboard { get; set; }

        public string CopyToClipboardLabel { get; set; }

        public Func<bool> HyperlinkCallback { get; set; }
    }
}
