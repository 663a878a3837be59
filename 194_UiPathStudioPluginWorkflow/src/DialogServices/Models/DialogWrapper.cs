namespace UiPath.Studio.Plugin.Workflow.DialogServices.Models;

/// <summary>
/// This record models the result of a modal dialog.
/// </summary>
public record DialogWrapper
{
    /// <summary>
    /// The value of the ShowDialog function of a modal window.
    /// </summary>
    public bool? Result { get; init; }

    /// <summary>
    /// The file path on which the dialog action was performed.
    /// </summary>
    public string FilePath { get; init; }
}
