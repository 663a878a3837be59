namespace UiPath.Orchestrator.Application.Configuration;

/// <summary>
/// Kind of installation that the service runs as; an endpoint may be offered on one kind only.
/// </summary>
public enum DeploymentType
{
    Standard,
}
