using System.Globalization;

using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Command line data
/// </summary>
internal interface ICommandLineData
{
    /// <summary>
    /// Path of the csv to load data from. If null, Active window
    /// </summary>
    string? CopyFromCsvPath { get; }

    /// <summary>
    /// Path of the json to load data from. If null, Active window
    /// </summary>
    string? CopyFromJsonPath { get; set; }

    /// <summary>
    /// Path of the csv to write the pasted data. If null, execution will resume as normal
    /// </summary>
    string? PasteToCsvPath { get; set; }

    /// <summary>
    /// Path of the json to write the pasted data. If null, execution will resume as normal
    /// </summary>
    string? PasteToJsonPath { get; set; }

    /// <summary>
    /// OIDC callback uri
    /// </summary>
    string? OidcCallbackUri { get; }

    /// <summary>
    /// Skip the automatic tutorial where there aren't any indications of what Sema can do.
    /// </summary>
    bool SkipTutorial { get; }

    /// <summary>
    /// Run in background. Copy and paste automatically, then close
    /// </summary>
    bool IsBackground { get; }

    /// <summary>
    /// paste/copy
    /// </summary>
    string? CopyAs { get; }

    /// <summary>
    /// SA/Integrated mode
    /// </summary>
    OperationMode OperationMode { get; }

    /// <summary>
    /// Process ID of the parent process to kill app if the parent process is an integration parent
    /// </summary>
    int IntegratedParentProcess { get; }

    /// <summary>
    /// In pipe name, if running in integrated mode
    /// </summary>
    string? IntegratedInPipeName { get; }

    /// <summary>
    /// Out pipe name, if running in integrated mode
    /// </summary>
    string? IntegratedOutPipeName { get; }

    /// <summary>
    /// assemblies send from studio
    /// </summary>
    string[]? IntegratedAssemblies { get; }

    /// <summary>
    /// DeclareRobotConsumer name, if running in integrated mode
    /// </summary>
    string? IntegratedConsumer { get; }

    /// <summary>
    /// DeclareRobotSession id, if running in integrated mode
    /// </summary>
    string? IntegratedSessionId { get; }

    /// <summary>
    /// UICulture, if provided
    /// </summary>
    CultureInfo? UICulture { get; set; }

    /// <summary>
    /// Should not show sema UI, should just execute (in integrated mode, the message exchange is still required)
    /// </summary>
    bool DisableUI { get; }

    /// <summary>
    /// Additional integration configuration received in integrated mode from UiPath Studio
    /// </summary>
    UIAIntegrationConfig? IntegrationConfig { get; }

    /// <summary>
    /// The project ID of the UiPath.DocumentUnderstanding.ML.Activities
    /// </summary>
    public string? DUProjectId { get; }
}
