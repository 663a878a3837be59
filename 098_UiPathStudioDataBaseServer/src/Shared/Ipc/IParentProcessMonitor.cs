/*
 * Contract for tying the current process's lifetime to another process, given by id.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    public interface IParentProcessMonitor
    {
        void Attach(int processId);
    }
}
