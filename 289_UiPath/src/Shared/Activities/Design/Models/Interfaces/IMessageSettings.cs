/*
 * Describes what a custom message box needs. Buttons come either as a standard MessageBoxButton
 * set or as labels, tooltips and button info. The box also has an owner window, text, caption,
 * icon, check options, key handling, clipboard copying and a hyperlink callback. ClickedButton is
 * the only settable member.
 */
using System;
using System.Windows;

namespace UiPath.Shared.Activities.Design.Models.Interfaces
{
    internal interface IMessageSettings
    {
        MessageBoxButton Buttons { get; }

        string[] ButtonLabels { get; }

        string[] ButtonTooltips { get; }

        MessageBoxButtonInfo[] ButtonsInfo { get; }

        MessageBoxButtonInfo ClickedButton { get; set; }

        Window Owner { get; }

        string Message { get; }

        string Caption { get; }

        MessageBoxImage Icon { get; }

        MessageCheckOptions CheckOptions { get; }

        KeyHandlingMode KeyHandlingMode { get; }

        bool EnableCopyToClipboard { get; }

        string CopyToClipboardLabel { get; }

        Func<bool> HyperlinkCallback { get; }
    }
}
