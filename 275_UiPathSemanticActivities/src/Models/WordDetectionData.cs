namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// What a Word schema was read from: the selection, which a later write targets.
/// </summary>
internal class WordDetectionData : IDetectionData
{
    public IDocumentRange Selection { get; set; }
}
