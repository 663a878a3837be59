namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// A request for the document identifiers of a schema: a quick look, or a full extraction of the documents.
/// </summary>
internal class DocumentIdentifiersRequest
{
    public Schema Schema { get; init; }

    public bool IsFullExtractionRequired { get; init; }
}

/// <summary>
/// The document identifiers of a schema, looked up in the background and refreshed when its page range changes.
/// </summary>
internal interface IDocumentIdentifiersContext
{
    bool IsRunning { get; }

    Task<string[]?> GetDocumentIdentifiersAsync(CancellationToken token);

    void RefreshIfNeeded();
}
