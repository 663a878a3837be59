/*
 * Contract for deriving a Lucene document with an object label added or removed from an old
 * document, then writing it into the index.
 */
using Lucene.Net.Documents;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Search.Services;

public interface IDocumentUpdater
{
    Document UpdateDocumentForCreateLabel(Document oldDoc, ObjectLabelCreated @event);
    Document UpdateDocumentForDeleteLabel(Document oldDoc, ObjectLabelDeleted @event);
    void UpdateDocumentInIndex<T>(Document newDoc);
}
