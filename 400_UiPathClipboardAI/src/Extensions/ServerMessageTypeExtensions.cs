/*
 * Maps a server message type to a MessageBox icon: Warning and Error get their own icons, and any
 * other value falls back to Information.
 */
using System.Windows;
using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Extensions;

internal static class ServerMessageTypeExtensions
{
    public static MessageBoxImage ToIcon(this ServerMessageType messageType)
    {
        return messageType switch
        {
            ServerMessageType.Warning => MessageBoxImage.Warning,
            ServerMessageType.Error => MessageBoxImage.Error,
            _ => MessageBoxImage.Information,
        };
    }
}
