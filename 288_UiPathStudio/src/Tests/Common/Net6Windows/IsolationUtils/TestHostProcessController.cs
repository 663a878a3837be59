/*
 * Process container that talks to the test isolation host over IPC and also acts as that host's
 * callback and process observer. The IPC factory comes from the injected delegate, and Run
 * forwards arguments to the host service.
 */
using System;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Ipc.Shared.Models;
using UiPath.Studio.Ipc.Shared.Services;

namespace UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils
{
    internal class TestHostProcessController : ProcessContainerBase<IIsolationHost, IIsolationHostCallback>, IIsolationHostCallback, ITestHostProcessController
    {
        private readonly TestHostFactory.Factory _ipcFactory;
        private const string FriendlyName = "Test Host Controller";

        public TestHostProcessController(TestHostFactory.Factory ipcFactory)
        {
            _ipcFactory = ipcFactory;
        }
        
        protected override IMultiServiceIpcFactory<IIsolationHost, IIsolationHostCallback> CreateIpcFactory()
        {
            // Passes itself twice, once as the callback and once as the process observer.
            return _ipcFactory(FriendlyName, this, this);
        }

        public bool ShouldUnwrapRemoteException(RemoteException rex, out Exception inner)
        {
            inner = null;
            // Always asks for remote exceptions to be unwrapped, while supplying no inner
            // exception.
            return true;
        }

        public Task<BinaryValue> Run(IsolationRunArgs args) => _processIpcService.Run(args);

        protected override InitializeMultiServiceProcessArgs CreateArgs()
        {
            return new InitializeMultiServiceProcessArgs();
        }
    }
}
