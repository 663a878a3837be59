/*
 * Names the three targets a deployment can have, plus the HTTP header names for folder id, folder
 * path and correlation id.
 */
namespace UiPath.CommandLine.Core.Clients;

public enum OrchestratorDestination
{
    Tenant,
    ModernFolder,
    ClassicFolder
}

public static class OrchestratorClientConstants
{
    public const string OrganizationUnitIdHeader = "X-UIPATH-OrganizationUnitId";
    public const string FolderPath = "X-UIPATH-FolderPath";
    public const string CorrelationId = "X-Correlation-ID";
}
