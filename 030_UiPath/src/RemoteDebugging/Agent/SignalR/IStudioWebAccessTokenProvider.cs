/*
 * Access token provider that can be told which master job it serves.
 */
using UiPath.Executor.Debugger.Client.Services;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public interface IStudioWebAccessTokenProvider : IAccessTokenProvider
{
    void SetMasterJobId(Guid masterJobId);
}
