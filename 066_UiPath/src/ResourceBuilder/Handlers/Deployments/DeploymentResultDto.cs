/*
 * Result of starting a deployment: package name and deployment name.
 */
namespace UiPath.ResourceBuilder.Handlers.Deployments;

public class DeploymentResultDto
{
    public string? PackageName { get; set; }
    public string? DeploymentName { get; set; }
}
