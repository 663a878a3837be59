/*
 * Carries the inputs a handler needs to start debugging a project of a loaded solution.
 */
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Projects;

public record ProjectDebugCommand(
    ISolutionContext Context,
    Guid InstallationFolderKey,
    string SolutionRootFolderName,
    string DebugSessionId) : ICommand<ProjectDebugResult>
{
    public Guid? PackageVersionKey { get; set; }
    /// <summary>
    /// True exactly when a package version key is set.
    /// </summary>
    public bool CrossProjectDebug => PackageVersionKey.HasValue;
    public bool ForceProvisioning { get; set; } = false;
}
