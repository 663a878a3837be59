/*
 * Builds display text for a command's keyboard shortcuts: a command with a parameter is wrapped in
 * a CommandDecorator before lookup, each gesture is rendered for the current culture, and texts
 * are joined with a localized separator; null when the service, command or gestures are missing.
 */
using UiPath.Studio.Contracts.Desktop;
using System.Windows.Input;
using UiPath.Studio.Shared;
using System.Linq;
using UiPath.Studio.Shell.LocalizationResources;

namespace UiPath.Studio.Shell.Utilities
{
    internal static class ShortcutServiceExtensions
    {
        public static string GetCommandString(this IShortcutService shortcutService, ICommand command, object commandParameter = null)
        {
            if (shortcutService == null || command == null)
            {
                return null;
            }

            var compositeCommand = GetCompositeCommand(command, commandParameter);

            var keyGestures = shortcutService.GetKeyGestures(compositeCommand);
            if (keyGestures == null || !keyGestures.Any())
            {
                return null;
            }

            // A single gesture is returned as is; the separator goes only between items.
            return keyGestures
                .Select(key => key.GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentCulture))
                .Aggregate((x1, x2) => x1 + strings.Or_AggregateText + x2);
        }

        public static ICommand GetCompositeCommand(this ICommand command, object commandParameter)
        {
            return commandParameter == null ? command : new CommandDecorator(command, commandParameter);
        }
    }
}
