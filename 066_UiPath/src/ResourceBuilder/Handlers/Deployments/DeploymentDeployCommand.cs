/*
 * Input for starting a deployment: the package version, an optional target folder given by key or
 * fully qualified name, and the caller's authentication.
 */
using UiPath.ResourceBuilder.Models;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Deployments;

public record DeploymentDeployCommand : ICommand<DeploymentResultDto>
{
    public required Guid PackageVersionKey { get; init; }
    public required ISolutionContext Context { get; init; }
    public Guid? InstallationFolderKey { get; init; }
    public string? FolderFQN { get; init; }
    public required AuthenticationInfo AuthenticationInfo { get; init; }
}
