using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Names the documents of a document-based source by where its elements stand: the pages that hold elements ("Page
/// 1" and so on, in page order); a full extraction adds the schema's tables by their keys.
/// </summary>
internal class DocumentIdentifierProvider : IDocumentIdentifierProvider
{
    public Task<string[]> GetDocumentIdentifiersAsync(DocumentIdentifiersRequest request, CancellationToken token)
    {
        var schema = request?.Schema;
        if (schema == null || schema.IsEmpty)
        {
            return Task.FromResult(Array.Empty<string>());
        }

        var identifiers = schema.GetAll()
            .Select(e => e.PageIndex)
            .Distinct()
            .OrderBy(i => i)
            .Select(i => $"Page {i + 1}")
            .ToList();
        if (request.IsFullExtractionRequired)
        {
            identifiers.AddRange(schema.Tables?.Select(t => t.Key) ?? Enumerable.Empty<string>());
        }

        return Task.FromResult(identifiers.ToArray());
    }
}
