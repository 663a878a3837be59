/*
 * Rebuilds Lucene documents when labels change and writes them back to the index. The two label
 * methods copy the key fields of an existing document into a new one with a fresh InternalId, then
 * add or drop Label values. UpdateDocumentInIndex looks up the stored document by Id, carries over
 * its first Label and ProjectId values, and replaces the stored document that matches the old
 * InternalId. Lookup and write both go through the injected IIndexAccessorFactory.
 */
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using System.Linq;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Search.Services.Impl;

public class DocumentUpdater : IDocumentUpdater
{
    private readonly ILogger<DocumentUpdater> _logger;
    private readonly IIndexAccessorFactory _searchActorsFactory;

    public DocumentUpdater(ILogger<DocumentUpdater> logger, IIndexAccessorFactory searchActorsFactory)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _searchActorsFactory = searchActorsFactory ?? throw new ArgumentNullException(nameof(searchActorsFactory));
    }

    public void UpdateDocumentInIndex<T>(Document newDoc)
    {
        _logger.LogInformation("UpdateDocument: {DocumentName}", newDoc);
        try
        {
            // Opened with applyAllDeletes true so deleted documents are not found; disposing the
            // searcher also disposes its reader.
            using var searcher = _searchActorsFactory.CreateSearcher(true);
            // newDoc must carry an Id field holding a GUID; if it is missing or malformed,
            // Guid.Parse throws and the catch below logs it.
            var document = searcher.GetDocumentById(Guid.Parse(newDoc.GetValues("Id").FirstOrDefault()));
            if (document == null)
            {
                _logger.LogWarning("Could not get document for id: {DocumentId}", Guid.Parse(newDoc.GetValues("Id").FirstOrDefault()));
                return;
            }

            var internalId = document.GetValues("InternalId").FirstOrDefault();

            var label = document.GetValues("Label").FirstOrDefault();
            newDoc.RemoveField("Label");
            newDoc.Add(new TextField("Label", label, Field.Store.YES));

            // The stored document's ProjectId is written back as an untokenized StringField, so it
            // stays an exact-match term.
            var projectId = document.GetValues("ProjectId").FirstOrDefault();
            newDoc.RemoveField("ProjectId");
            newDoc.Add(new StringField("ProjectId", projectId, Field.Store.YES));

            // The old InternalId is the update key: UpdateDocument removes the document with that
            // term and adds newDoc, whose own fresh InternalId then identifies it.
            if (!string.IsNullOrEmpty(internalId))
            {
                // CreateWriter hands back the shared writer wrapper, so it is not disposed here;
                // Flush then Commit makes the change durable and visible to readers opened
                // afterwards.
                var writer = _searchActorsFactory.CreateWriter();
                writer.UpdateDocument(new Term("InternalId", internalId), newDoc);
                writer.Flush(true, true);
                writer.Commit();
            }
            else
            {
                _logger.LogWarning("Internal id is null or not set properly.");
            }
        }
        catch (Exception e)
        {
            _logger.LogError("Could not update document {DocumentName} to index. Reason: {Error}",
            newDoc?.ToString(),
            e.Message);
        }
    }

    /// <summary>
    /// The event's label goes first, followed by each non-empty Label of oldDoc in order. Example:
    /// old labels "x","y" and event label "x" give "x","x","y".
    /// </summary>
    public Document UpdateDocumentForCreateLabel(Document oldDoc, ObjectLabelCreated @event)
    {
        _logger.LogInformation("Create: {DocumentName} with event: {Event}", oldDoc, @event);
        // This query is lazy and runs in the loop below against oldDoc, not against newDocument.
        var oldLabelsField = oldDoc.Fields.Where(x => x.Name == "Label");

        var newDocument = CreateNewDocument(oldDoc);
        newDocument.Add(new TextField("Label", @event.Label, Field.Store.YES));

        foreach (var oldLabelField in oldLabelsField)
        {
            if (!string.IsNullOrEmpty(oldLabelField.GetStringValue()))
            {
                newDocument.Add(new TextField("Label", oldLabelField.GetStringValue(), Field.Store.YES));
            }
        }

        return newDocument;
    }

    /// <summary>
    /// Drops every Label equal to the event label (ordinal comparison) as well as empty ones, and
    /// copies the rest in order. Example: old labels "x","y","x" with event label "x" give "y".
    /// </summary>
    public Document UpdateDocumentForDeleteLabel(Document oldDoc, ObjectLabelDeleted @event)
    {
        var oldLabelsField = oldDoc.Fields.Where(x => x.Name == "Label");

        var newDocument = CreateNewDocument(oldDoc);
        foreach (var oldLabelField in oldLabelsField)
        {
            if (oldLabelField.GetStringValue(CultureInfo.InvariantCulture) == @event.Label)
            {
                continue;
            }

            if (!string.IsNullOrEmpty(oldLabelField.GetStringValue(CultureInfo.InvariantCulture)))
            {
                newDocument.Add(new TextField("Label", oldLabelField.GetStringValue(), Field.Store.YES));
            }
        }

        return newDocument;
    }

    /// <summary>
    /// Copies the first value of each key field and gives the copy a new InternalId.
    /// </summary>
    private Document CreateNewDocument(Document oldDoc)
    {
        // Only these six fields survive, so Label and any other field must be added back by the
        // caller.
        return new Document
        {
            new StringField("Id", oldDoc.GetValues("Id").FirstOrDefault(), Field.Store.YES),
            new TextField("Name", oldDoc.GetValues("Name").FirstOrDefault(), Field.Store.YES),
            new TextField("Objkey", oldDoc.GetValues("Objkey").FirstOrDefault(), Field.Store.YES),
            new StringField("ProjectId", oldDoc.GetValues("ProjectId").FirstOrDefault(), Field.Store.YES),
            new StringField("InternalId", Guid.NewGuid().ToString(), Field.Store.YES),
            new StringField("ObjectType", oldDoc.GetValues("ObjectType").FirstOrDefault(), Field.Store.YES)
        };
    }
}
