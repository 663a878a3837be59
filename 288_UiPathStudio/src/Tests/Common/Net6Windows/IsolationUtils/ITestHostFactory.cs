using UiPath.Studio.Ipc.Shared.Interfaces;

namespace UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils
{
    public interface ITestHostFactory : IMultiServiceIpcFactory<IIsolationHost, IIsolationHostCallback>
    {
    }
}
