/*
 * Backs a custom message box window. The IMessageSettings object decides which WPF
 * MessageBoxButton layout is shown, along with the button labels and tooltips, the icon, the
 * caption and an optional check box. Labels and tooltips are read by position from the
 * ButtonLabels and ButtonTooltips arrays, and the code falls back to localized defaults for text
 * and to null for tooltips. Every button command ends by assigning a MessageBoxResult to the
 * window's DialogResult. OnAccept and OnReject map a generic accept or reject action onto
 * whichever button the current layout offers.
 */
using System.Windows;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.Models.Interfaces;
using UiPath.Shared.Extensions;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Windows;
using System.Windows.Input;

namespace UiPath.ClipboardAI.ViewModels;

internal class MessageBoxViewModel
{
    public MessageBoxViewModel(MessageBoxWindow window, IMessageSettings settings)
    {
        Window = window;
        Settings = settings;

        // Close and Copy have no CanExecute predicate, so they are available in every layout. The
        // other commands use the same layout test as their matching visibility property below.
        CloseCommand = new Command(OnClose);
        CancelCommand = new Command(OnCancel, () => Settings.Buttons is MessageBoxButton.OKCancel or MessageBoxButton.YesNoCancel);
        OKCommand = new Command(OnOK, () => Settings.Buttons is MessageBoxButton.OK or MessageBoxButton.OKCancel);
        YesCommand = new Command(OnYes, () => Settings.Buttons is MessageBoxButton.YesNo or MessageBoxButton.YesNoCancel);
        NoCommand = new Command(OnNo, () => Settings.Buttons is MessageBoxButton.YesNo or MessageBoxButton.YesNoCancel);
        CopyCommand = new Command(OnCopy);
    }

    public IMessageSettings Settings { get; }

    public MessageBoxWindow Window { get; }

    public ICommand CloseCommand { get; }

    public ICommand CancelCommand { get; }

    public ICommand YesCommand { get; }

    public ICommand NoCommand { get; }

    public ICommand CopyCommand { get; }

    public ICommand OKCommand { get; }

    /// <summary>
    /// Each visibility property repeats its command's CanExecute condition, so the two must be
    /// changed together.
    /// </summary>
    public Visibility OKVisibility => Settings.Buttons is MessageBoxButton.OK or MessageBoxButton.OKCancel ? Visibility.Visible : Visibility.Collapsed;
        
    public Visibility CancelVisibility => Settings.Buttons is MessageBoxButton.OKCancel or MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
        
    public Visibility YesVisibility => Settings.Buttons is MessageBoxButton.YesNoCancel or MessageBoxButton.YesNo ? Visibility.Visible : Visibility.Collapsed;
        
    public Visibility NoVisibility => Settings.Buttons is MessageBoxButton.YesNoCancel or MessageBoxButton.YesNo ? Visibility.Visible : Visibility.Collapsed;
        
    /// <summary>
    /// The check box is collapsed when CheckOptions is null or Enable is not true.
    /// </summary>
    public Visibility CheckBoxVisibility => Settings.CheckOptions?.Enable == true ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Uses the localized "do not show again" text when no custom text is given.
    /// </summary>
    public string CheckBoxText => Settings.CheckOptions.Text ?? UiPath_ClipboardAI.DoNotShowAgain;
    
    public string CheckBoxToolTip => Settings.CheckOptions.Tooltip;

    public string Caption => GetCaption();

    public string OKText => GetOKText();

    public string OKToolTip => GetOKToolTip();

    public string CancelText => GetCancelText();       

    public string CancelToolTip => GetCancelToolTip();

    public string YesText => GetYesText();

    public string YesToolTip => GetYesToolTip();

    public string NoText => GetNoText();

    public string NoToolTip => GetNoToolTip();

    public string CopyToClipboardLabel => Settings.CopyToClipboardLabel ?? UiPath_ClipboardAI.CopyErrorToClipboard;

    public string IconKey => GetIconKey();

    /// <summary>
    /// OK layouts accept with OK and Yes layouts accept with Yes. Any other Buttons value returns
    /// false and sets no result.
    /// </summary>
    public bool OnAccept()
    {
        switch (Settings.Buttons)
        {
            case MessageBoxButton.OK or MessageBoxButton.OKCancel:
                OnOK();
                return true;
            case MessageBoxButton.YesNo or MessageBoxButton.YesNoCancel:
                OnYes();
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Reject picks the least committal button present: a lone OK closes with None, YesNo answers
    /// No, and any layout with Cancel answers Cancel.
    /// </summary>
    public bool OnReject()
    {
        switch (Settings.Buttons)
        {
            case MessageBoxButton.OK:
                OnClose();
                return true;
            case MessageBoxButton.YesNo:
                OnNo();
                return true;
            case MessageBoxButton.OKCancel or MessageBoxButton.YesNoCancel:
                OnCancel();
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Labels are positional for each layout. Slot 0 is OK or Yes; slot 1 is Cancel in OKCancel and
    /// No in the Yes layouts; slot 2 is Cancel in YesNoCancel. For example, YesNoCancel with
    /// ["Save","Discard","Back"] gives Yes "Save", No "Discard" and Cancel "Back".
    /// </summary>
    private string GetOKText()
    {
        if (Settings.ButtonLabels is { Length: > 0 } && Settings.Buttons is MessageBoxButton.OKCancel or MessageBoxButton.OK)
        {
            return Settings.ButtonLabels[0];
        }
        else
        {
            return UiPath_ClipboardAI.OK;
        }
    }

    /// <summary>
    /// Tooltips use the same slots as labels. A null result means the button gets no tooltip.
    /// </summary>
    private string GetOKToolTip()
    {
        if (Settings.ButtonTooltips is { Length: > 0 } && Settings.Buttons is MessageBoxButton.OKCancel or MessageBoxButton.OK)
        {
            return Settings.ButtonTooltips[0];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Cancel's slot depends on the layout: slot 1 for OKCancel and slot 2 for YesNoCancel. A
    /// YesNoCancel array holding only two labels keeps the default Cancel text.
    /// </summary>
    private string GetCancelText()
    {
        if (Settings.ButtonLabels is { Length: > 1 } && Settings.Buttons == MessageBoxButton.OKCancel)
        {
            return Settings.ButtonLabels[1];
        }
        else if (Settings.ButtonLabels is { Length: > 2 } && Settings.Buttons == MessageBoxButton.YesNoCancel)
        {
            return Settings.ButtonLabels[2];
        }
        else
        {
            return UiPath_ClipboardAI.Cancel;
        }
    }

    private string GetCancelToolTip()
    {
        if (Settings.ButtonTooltips is { Length: > 1 } && Settings.Buttons == MessageBoxButton.OKCancel)
        {
            return Settings.ButtonTooltips[1];
        }
        else if (Settings.ButtonTooltips is { Length: > 2 } && Settings.Buttons == MessageBoxButton.YesNoCancel)
        {
            return Settings.ButtonTooltips[2];
        }
        else
        {
            return null;
        }
    }

    private string GetYesText()
    {
        if (Settings.ButtonLabels is { Length: > 0 } && Settings.Buttons is MessageBoxButton.YesNoCancel or MessageBoxButton.YesNo)
        {
            return Settings.ButtonLabels[0];
        }
        else
        {
            return UiPath_ClipboardAI.Yes;
        }
    }

    private string GetYesToolTip()
    {
        if (Settings.ButtonTooltips is { Length: > 0 } && Settings.Buttons is MessageBoxButton.YesNoCancel or MessageBoxButton.YesNo)
        {
            return Settings.ButtonTooltips[0];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// No always reads slot 1, whether or not a Cancel button follows it.
    /// </summary>
    private string GetNoText()
    {
        if (Settings.ButtonLabels is { Length: > 1 } && Settings.Buttons is MessageBoxButton.YesNoCancel or MessageBoxButton.YesNo)
        {
            return Settings.ButtonLabels[1];
        }
        else
        {
            return UiPath_ClipboardAI.No;
        }
    }

    private string GetNoToolTip()
    {
        if (Settings.ButtonTooltips is { Length: > 1 } && Settings.Buttons is MessageBoxButton.YesNoCancel or MessageBoxButton.YesNo)
        {
            return Settings.ButtonTooltips[1];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Puts the message on the clipboard after passing it through CleanFormatting, not as the raw
    /// text.
    /// </summary>
    private void OnCopy()
    {
        Clipboard.SetText(Settings.Message.CleanFormatting());
    }

    /// <summary>
    /// Closing reports None, which callers can tell apart from an explicit Cancel.
    /// </summary>
    private void OnClose() => SetResult(MessageBoxResult.None);

    private void OnCancel() => SetResult(MessageBoxResult.Cancel);

    private void OnOK() => SetResult(MessageBoxResult.OK);

    private void OnYes() => SetResult(MessageBoxResult.Yes);

    private void OnNo() => SetResult(MessageBoxResult.No);

    /// <summary>
    /// Any icon other than Warning, Information or Question, including None, falls through to the
    /// error icon.
    /// </summary>
    private string GetIconKey() => Settings.Icon switch
    {
        MessageBoxImage.Warning => "AlertWarningIcon",
        MessageBoxImage.Information => "AlertInfoIcon",
        MessageBoxImage.Question => "AlertQuestionIcon",
        _ => "AlertErrorIcon"
    };

    /// <summary>
    /// Every command that produces a result goes through this single assignment to the window.
    /// </summary>
    private void SetResult(MessageBoxResult result) => Window.DialogResult = result;

    /// <summary>
    /// A null, empty or whitespace caption gets a title derived from the icon, using the same error
    /// fallback as GetIconKey.
    /// </summary>
    private string GetCaption()
    {
        if (string.IsNullOrWhiteSpace(Settings.Caption))
        {
            return Settings.Icon switch
            {
                MessageBoxImage.Warning => UiPath_ClipboardAI.Warning,
                MessageBoxImage.Information => UiPath_ClipboardAI.Information,
                MessageBoxImage.Question => UiPath_ClipboardAI.Confirmation,
                _ => UiPath_ClipboardAI.Error
            };
        }
        else
        {
            return Settings.Caption;
        }
    }
}
