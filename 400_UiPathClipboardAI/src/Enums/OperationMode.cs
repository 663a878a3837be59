using System.Windows;

namespace UiPath.ClipboardAI.Enums;

/// <summary>
/// Operation mode
/// </summary>
internal enum OperationMode
{
    /// <summary>
    /// SA mode
    /// </summary>
    Standalone,

    /// <summary>
    /// Integrated mode
    /// </summary>
    Integrated
}
