namespace UiPath.Models;

/// <summary>
/// Helper to wrap the arguments of <see cref="UiPath.Robot.Api.Clients.TasksApi.InvokePackageAsync" /> method.
/// </summary>
/// <param name="PackageSource">Nuget registered feed from the robot settings, or a local absolute path.</param>
/// <param name="PackageId">The package ID to invoke.</param>
/// <param name="PackageVersion">The exact version of the artifact to invoke.</param>
/// <param name="TargetFramework">Target framework to be used.
/// If unspecified, the robot's main runtime will be used with best effort compatibility (multiple runtime support).
/// </param>
public record struct InvokePackageParameters(
    string PackageSource,
    string PackageId,
    string PackageVersion,
    TargetFramework TargetFramework
);
