namespace UiPath.ClipboardAI.Models;
/// <summary>
/// When an available update gets installed; None, the first member, is the default.
/// </summary>
internal enum InstallUpdateTiming
{
    /// <summary>
    /// Will not install the update.
    /// </summary>
    None,

    /// <summary>
    /// Will install the update now.
    /// </summary>
    Immediate,

    /// <summary>
    /// Will notify the user to restart the app to install the available update.
    /// </summary>
    OnStart,
}
