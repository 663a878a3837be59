/*
 * Opens a named busy scope and returns it as a DisposableAction for the caller to dispose.
 */
using UiPath.Studio.App.Dispose;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    public interface ISourceControlSession
    {
        DisposableAction StartBusyScope(string scopeName);
    }
}
