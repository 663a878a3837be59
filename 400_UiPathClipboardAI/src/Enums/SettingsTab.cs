namespace UiPath.ClipboardAI.Enums;

/// <summary>
/// Settings tab
/// </summary>
internal enum SettingsTab
{
    /// <summary>
    /// Profile
    /// </summary>
    Profile = 0,

    /// <summary>
    /// General
    /// </summary>
    General = 1,

    /// <summary>
    /// Data Extractors
    /// </summary>
    DataExtractors = 2,

    /// <summary>
    /// Shortcuts
    /// </summary>
    Shortcuts = 3,

    /// <summary>
    /// Feedback
    /// </summary>
    Feedback = 4,

    /// <summary>
    /// Help
    /// </summary>
    Help = 5
}
