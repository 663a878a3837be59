using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// The node that highlights a group of elements as one.
/// </summary>
internal interface ISemanticGroupHighlightService
{
    Task<SemanticGroupHighlight> GetHighlightAsync(SemanticGroupInfo groupInfo);
}
