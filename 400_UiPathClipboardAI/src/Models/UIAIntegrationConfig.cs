namespace UiPath.ClipboardAI.Models;

/// <summary>
/// Settings passed in by an integration; the non-nullable strings are expected to be filled by the
/// caller, the nullable URLs and IDs may be absent.
/// </summary>
internal class UIAIntegrationConfig
{
    /// <summary>
    /// Named pipe identifier for communication with CA/SA Extensions.
    /// </summary>
    public string InPipeName { get; set; } = null!;

    /// <summary>
    /// Named pipe identifier for communication with Studio Integration.
    /// </summary>
    public string OutPipeName { get; set; } = null!;

    /// <summary>
    /// Process id.
    /// </summary>
    public int ParentProcess { get; set; }

    /// <summary>
    /// Referenced assemblies.
    /// </summary>
    public string[] ReferencedAssemblies { get; set; } = null!;

    /// <summary>
    /// Human readable description of the studio integration
    /// </summary>
    public string Consumer { get; set; } = null!;

    /// <summary>
    /// Access token.
    /// </summary>
    public string AccessToken { get; set; } = null!;

    /// <summary>
    /// Orchestrator URL
    /// </summary>
    public string OrchestratorUrl { get; set; } = null!;

    /// <summary>
    /// SemanticProxy URL
    /// </summary>
    public string? SemanticProxyUrl { get; set; }
    
    /// <summary>
    /// AutopilotStudio URL
    /// </summary>
    public string? AutopilotStudioUrl { get; set; }

    /// <summary>
    /// Unique ID of the installation
    /// </summary>
    public string? InstallationId { get; set; }

    /// <summary>
    /// Unique ID for the activity execution session. 
    /// Used for grouping activity executions under the same consumer.
    /// </summary>
    public string? SessionId { get; set; }
}
