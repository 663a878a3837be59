namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// What is put on the system clipboard.
/// </summary>
internal class ClipboardData
{
    public string Text { get; init; }
}
