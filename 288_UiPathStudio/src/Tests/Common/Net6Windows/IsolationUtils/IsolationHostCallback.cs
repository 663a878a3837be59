/*
 * Two-way IPC proxy between the isolation host callback and host interfaces, built over a process
 * container that is passed to its base.
 */
using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Ipc.Shared.Services;

namespace UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils
{
    public class IsolationHostCallback : IpcTwoWayProxyBase<IIsolationHostCallback, IIsolationHost>
    {
        public IsolationHostCallback(IProcessContainerBase processContainer) : base(processContainer)
        {
        }
    }
}
