/*
 * Adapts message box requests to MessageBoxWindow. The overload that takes parameters packs them
 * into a MessageSettings object and forwards it to the settings overload, which shows the window
 * and returns the user's choice.
 */
using System.Windows;
using UiPath.Shared.Activities.Design.Models;
using UiPath.Shared.Activities.Design.Models.Interfaces;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.ClipboardAI.Windows;

namespace UiPath.ClipboardAI.Services;

internal class ClipboardAIMessageBoxService : IMessageBoxService
{
    /// <summary>
    /// When buttonLabels is left null, it is passed on unchanged inside the settings.
    /// </summary>
    public MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None, string[] buttonLabels = null)
    {
        return Show(new MessageSettings
        {
            Owner = owner,
            Caption = caption,
            Message = message,
            Buttons = button,
            Icon = icon,
            ButtonLabels = buttonLabels
        });
    }

    public MessageBoxResult Show(IMessageSettings settings)
    {
        return MessageBoxWindow.Show(settings);
    }
}
