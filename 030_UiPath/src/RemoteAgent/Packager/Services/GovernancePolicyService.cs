using UiPath.RemoteAgent.Packager.Models;

namespace UiPath.RemoteAgent.Packager.Services;

/// <summary>The governance policy that the analyze step of a packaging job checks the project against.</summary>
public interface IGovernancePolicyService
{
    /// <summary>The policy's JSON; null when no policy applies.</summary>
    Task<string> GetPolicyAsync(StartPackagerOptions startOptions, CancellationToken cancellationToken);
}

/// <summary>
/// Stand-in: no file says where the agent gets a job's policy (neither its job arguments, its start
/// command nor the robot's settings carry one, and the policy route that the studio reads needs the
/// tenant, organisation, licence and product, which the agent doesn't have); no policy applies, so the
/// analyzer runs with its own rules.
/// </summary>
public class GovernancePolicyService : IGovernancePolicyService
{
    public Task<string> GetPolicyAsync(StartPackagerOptions startOptions, CancellationToken cancellationToken) =>
        Task.FromResult<string>(null);
}
