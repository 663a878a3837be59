namespace UiPath.Studio.Shared.MVVM.Commands.Interfaces
{
    /// <summary>
    /// The studio's keyboard commands: they can be suspended while the studio is busy, and are
    /// restored after.
    /// </summary>
    public interface ICommandManager
    {
        void RequestSuspendKeyboardEvents();

        void RequestRestoreKeyboardEvents();
    }
}
