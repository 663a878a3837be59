using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Finds the identifiers of the documents that a document-based source schema holds (its pages or sheets).
/// </summary>
internal interface IDocumentIdentifierProvider
{
    Task<string[]> GetDocumentIdentifiersAsync(DocumentIdentifiersRequest request, CancellationToken token);
}
