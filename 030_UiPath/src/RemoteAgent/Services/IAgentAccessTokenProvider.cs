/*
 * An access token provider that also accepts a master job id.
 */
using UiPath.Executor.Debugger.Client.Services;

namespace UiPath.RemoteAgent.Services;

public interface IAgentAccessTokenProvider : IAccessTokenProvider
{
    void SetMasterJobId(Guid masterJobId);
}
