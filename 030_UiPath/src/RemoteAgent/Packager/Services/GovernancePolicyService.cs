using UiPath.RemoteAgent.Packager.Models;

namespace UiPath.RemoteAgent.Packager.Services;

/// <summary>The governance policy that the analyze step of a packaging job checks the project against.</summary>
public interface IGovernancePolicyService
{
    /// <summary>The policy's JSON; null when no policy applies.</summary>
    Task<string> GetPolicyAsync(StartPackagerOptions startOptions, CancellationToken cancellationToken);
}

/// <summary>
/// Stand-in for the job's governance policy: it gives no policy (null) for every job, so the analyze
/// step writes no policy file and the analyzer runs with its own rules.
/// </summary>
public class GovernancePolicyService : IGovernancePolicyService
{
    public Task<string> GetPolicyAsync(StartPackagerOptions startOptions, CancellationToken cancellationToken) =>
        Task.FromResult<string>(null);
}
