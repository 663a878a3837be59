using System;
using UiPath.CoreIpc;

namespace UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils
{
    /// <summary>
    /// What the isolation host process calls back on its test: whether a remote failure is handed on
    /// as its inner exception.
    /// </summary>
    public interface IIsolationHostCallback
    {
        bool ShouldUnwrapRemoteException(RemoteException rex, out Exception inner);
    }
}
