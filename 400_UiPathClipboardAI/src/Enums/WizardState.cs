namespace UiPath.ClipboardAI.Enums;

/// <summary>
/// Sema Wizard state
/// </summary>
internal enum WizardState
{
    /// <summary>
    /// Active window or nothing is found
    /// </summary>
    Idle,

    /// <summary>
    /// Element is under mouse cursor
    /// </summary>
    Indicating,

    /// <summary>
    /// Copied/Pasted element is detected and can be highlighted
    /// </summary>
    Detecting,

    /// <summary>
    /// Extracting data after element is detected
    /// </summary>
    Extracting,

    /// <summary>
    /// Detected element is highlighted
    /// </summary>
    Highlighting,

    /// <summary>
    /// Show matching when both source and target are detected
    /// </summary>
    Matching,

    /// <summary>
    /// Manual selection of schema mapping
    /// </summary>
    ManualMapping,

    /// <summary>
    /// Executing matched schemas
    /// </summary>
    Executing,

    /// <summary>
    /// When Export button is pressed
    /// </summary>
    Exporting,

    /// <summary>
    /// When configuring extraction settings
    /// </summary>
    ConfiguringExtraction,

    /// <summary>
    /// Loading History Mapper time line.
    /// </summary>
    LoadingHistory,
    Executed,
    PasteFromHistory
}
