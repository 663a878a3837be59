using System.Windows.Input;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The studio's keyboard shortcuts.
    /// </summary>
    public interface IShortcutService
    {
        /// <summary>Runs the command when the gesture is pressed, under the given name.</summary>
        void RegisterCommand(string name, ICommand command, KeyGesture gesture);

        void UnregisterCommand(ICommand command);

        /// <summary>The key gestures registered for the command; none when it has none.</summary>
        System.Collections.Generic.IEnumerable<KeyGesture> GetKeyGestures(ICommand command);
    }
}
