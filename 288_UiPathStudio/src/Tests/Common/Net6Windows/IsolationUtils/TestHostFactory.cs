/*
 * IPC factory for the test isolation host, typed on the host and callback interfaces, that
 * supplies the executable name to its multi-service base.
 */
using UiPath.Shared;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Configuration;
using UiPath.Studio.Ipc.Shared.Services;

namespace UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils
{
    public class TestHostFactory : MultiServiceIpcFactoryBase<IIsolationHost, IIsolationHostCallback>, ITestHostFactory
    {
        /// <summary>
        /// Delegate taking the constructor's first three arguments without the IPC services;
        /// TestHostProcessController calls it to create its factory.
        /// </summary>
        public delegate ITestHostFactory Factory(string friendlyName, IIsolationHostCallback callback, IProcessObserver processObserver);

        public TestHostFactory(
            string friendlyName, 
            IIsolationHostCallback callback, 
            IProcessObserver processObserver, 
            IpcFactoryBaseServices services) 
            : base(friendlyName, callback, processObserver, services)
        {   
        }

        /// <summary>
        /// Executable name that this factory reports through the AppName override.
        /// </summary>
        protected override string AppName => "UiPath.Studio.Test.IsolationHost.exe";
    }
}
