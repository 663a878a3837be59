namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// A selection in an office document, as the integration that read it holds it; a write goes back
/// to the same integration.
/// </summary>
internal interface IDocumentRange
{
}
