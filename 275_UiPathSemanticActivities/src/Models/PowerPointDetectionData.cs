namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// What a PowerPoint schema was read from: the selection, which a later write targets.
/// </summary>
internal class PowerPointDetectionData : IDetectionData
{
    public IDocumentRange Selection { get; set; }
}
