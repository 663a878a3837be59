using UiPath.ClipboardAI.Properties;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Utils;

/// <summary>
/// Provides a view model for displaying tooltips for Dynamic Island Buttons, which include information about the button's associated message and a keyboard shortcut.
/// </summary>
internal class ShortcutTooltipViewModel : BaseViewModel
{
    /// <summary>
    /// Initializes a new instance of the ShortcutTooltipViewModel class with the specified message and shortcut key.
    /// </summary>
    public ShortcutTooltipViewModel(string message, string shortcut)
    {
        _message = message;
        _shortcut = shortcut;
    }
    private string _shortcut;
    private string _message;

    /// <summary>
    /// Gets or sets the message displayed in tooltip.
    /// </summary>
    public string Message
    {
        get => _message;
        set => SetIfChanged(value, ref _message);
    }

    /// <summary>
    /// Gets or sets the keyboard shortcut key.
    /// </summary>
    public string Shortcut
    {
        get => _shortcut;
        set => SetIfChanged(value, ref _shortcut);
    }


    /// <summary>
    /// Gets a string that combines the message and shortcut key. If the shortcut is null or empty, returns the empty shortcut help text.
    /// </summary>
    public string AutomationHelpText => !string.IsNullOrEmpty(Shortcut) 
        ? string.Format(UiPath_ClipboardAI.ActionHelpText, Message, Shortcut)
        : UiPath_ClipboardAI.EmptyShortcutHelpText;
}
