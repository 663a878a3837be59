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

        /// <summary>Drops the command registered under the name.</summary>
        void UnregisterCommand(string name);

        /// <summary>Whether a command already runs on the gesture.</summary>
        bool IsKeyRegistered(KeyGesture gesture);

        /// <summary>The key gestures registered for the command; none when it has none.</summary>
        System.Collections.Generic.IEnumerable<KeyGesture> GetKeyGestures(ICommand command);
    }
}
