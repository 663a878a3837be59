using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Ipc.Shared.Models;

namespace UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils
{
    /// <summary>
    /// The main service of the isolation host process: it runs a runner on the arguments it is sent.
    /// </summary>
    public interface IIsolationHost : IMultiServiceProcess<InitializeMultiServiceProcessArgs>, IIsolationRun
    {
    }
}
