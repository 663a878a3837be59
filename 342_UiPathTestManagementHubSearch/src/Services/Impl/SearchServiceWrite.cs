/*
 * Keeps a Lucene search index in step with domain events. Insert, update and delete events go
 * through HandleAction, which maps each event to a document or object id on a pool thread and logs
 * any failure instead of throwing. Label events fetch the stored document, let the document
 * updater rewrite it, and replace it by its InternalId term. Every path first checks
 * ServiceAvailable and returns without doing anything when the index is unavailable. Lookups open
 * a fresh searcher, while changes are flushed and committed through a writer from the factory.
 */
using AutoMapper;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Microsoft.Extensions.Logging;
using Document = Lucene.Net.Documents.Document;
using UiPath.TestManagementHub.Common.Search;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Search.Services.Impl;

public class SearchServiceWrite : ISearchServiceWrite
{
    private enum TypeOfAction
    {
        Insert,
        Update,
        Delete
    }

    private readonly ILogger<SearchServiceWrite> _logger;
    private readonly IMapper _mapper;
    private readonly IDocumentUpdater _updater;
    private readonly IIndexAccessorFactory _indexAccessorFactory;
  

    public SearchServiceWrite(ILogger<SearchServiceWrite> logger, IMapper mapper, IIndexAccessorFactory indexAccessorFactory, IDocumentUpdater updater)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _updater = updater ?? throw new ArgumentNullException(nameof(updater));
        _indexAccessorFactory = indexAccessorFactory ?? throw new ArgumentNullException(nameof(indexAccessorFactory));
    }

    /// <summary>
    /// Delegates to the factory, so availability is checked again on every call rather than fixed
    /// at construction.
    /// </summary>
    public bool ServiceAvailable() => _indexAccessorFactory.ServiceAvailable();

    public void DropIndex(Guid userId)
    {
        _indexAccessorFactory.DropIndex(userId);
    }

    public Task AddDocumentToIndex<T>(T @event)
    {
        return HandleAction(@event, TypeOfAction.Insert);
    }

    public Task UpdateDocumentInIndex<T>(T @event)
    {
        return HandleAction(@event, TypeOfAction.Update);
    }

    public Task DeleteDocumentIndex<T>(T @event)
    {
        return HandleAction(@event, TypeOfAction.Delete);
    }

    /// <summary>
    /// Unlike HandleAction, this method does not catch exceptions, so any failure faults the
    /// returned task.
    /// </summary>
    public Task AddObjectLabelToDocument(ObjectLabelCreated @event)
    {
        return Task.Run(() =>
        {
            if (!ServiceAvailable())
                return;
            
            if (@event == null)
            {
                return;
            }
            
            // Events for object types outside SearchConfiguration.SearchClasses are logged as
            // errors and dropped.
            if (!SearchConfiguration.SearchClasses.Contains(@event.ObjectType))
            {
                _logger.LogError("ObjectLabel was meant for a class that is not supported: {Event}", @event);
                return;
            }
            
            Document oldDocument = GetDocumentById(@event.ObjectId);
            if (oldDocument == null)
            {
                _logger.LogWarning("Could not find document for label: {Event}", @event.ToString());
                return;
            }

            // The first stored InternalId value is the key for the replace. UpdateDocument deletes
            // every document carrying that term and adds the updated one in a single step.
            var internalId = oldDocument.GetValues(nameof(IndexBaseEntity.InternalId)).FirstOrDefault();
            
            Document updated = _updater.UpdateDocumentForCreateLabel(oldDocument, @event);
            
            var writer = _indexAccessorFactory.CreateWriter();
            writer.UpdateDocument(new Term(nameof(IndexBaseEntity.InternalId), internalId), updated);
            // applyAllDeletes is true so the delete half of the replace is applied before Commit
            // makes the change durable.
            writer.Flush(triggerMerge: true, applyAllDeletes: true);
            writer.Commit();
        });
    }

    public Task RemoveObjectLabelFromDocument(ObjectLabelDeleted @event)
    {
        return Task.Run(() =>
        {
            if (!ServiceAvailable())
                return;

            Document oldDocument = GetDocumentById(@event.ObjectId);
            if (oldDocument == null)
            {
                _logger.LogInformation("Could not find document for label: {Event} Maybe it was already deleted?", @event.ToString());
                return;
            }

            _logger.LogInformation("ObjectLabel that needs to be removed: {Event}.", @event.ToString());

            var internalId = oldDocument.GetValues(nameof(IndexBaseEntity.InternalId)).FirstOrDefault();
            
            Document updated = _updater.UpdateDocumentForDeleteLabel(oldDocument, @event);
            
            var writer = _indexAccessorFactory.CreateWriter();
            writer.UpdateDocument(new Term(nameof(IndexBaseEntity.InternalId), internalId), updated);
            writer.Flush(triggerMerge: true, applyAllDeletes: true);
            writer.Commit();
        });
    }

    /// <summary>
    /// Dispatches on the action: Insert and Update map the event to a Document, and Delete maps it
    /// to the object id. An unknown action throws NotImplementedException, which the catch below
    /// turns into a warning like any other failure.
    /// </summary>
    private Task HandleAction<T>(T @event, TypeOfAction actionType)
    {
        return Task.Run(() =>
        {
            if (!ServiceAvailable())
                return;

            try
            {
                switch (actionType)
                {
                    case TypeOfAction.Insert:
                        var newDocument = _mapper.Map<Document>(@event);
                        AddDocumentToIndex<T>(newDocument);
                        break;
                    case TypeOfAction.Update:
                        var updateDocument = _mapper.Map<Document>(@event);
                        // Updates go through the document updater rather than through a writer
                        // obtained here.
                        _updater.UpdateDocumentInIndex<T>(updateDocument);
                        break;
                    case TypeOfAction.Delete:
                        var objectId = _mapper.Map<Guid>(@event);
                        DeleteDocumentFromIndex(objectId);
                        break;
                    default:
                        throw new NotImplementedException($"Type of action {actionType} not supported");
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning("Could not update Document in Index. {Message}", e.Message);
            }
        });
    }
    
    /// <summary>
    /// Finds the stored document by object id, then deletes by its InternalId term. A missing
    /// document is only logged, so a repeated delete of the same id just logs a warning.
    /// </summary>
    private void DeleteDocumentFromIndex(Guid objectId)
    {
        _logger.LogInformation("Attempting to delete document from index with id: {ObjectId}", objectId);

        var writer = _indexAccessorFactory.CreateWriter();
        Document oldDocument = GetDocumentById(objectId);
        if (oldDocument == null)
        {
            _logger.LogWarning("Could not find document for id: {ObjectId}", objectId);
            return;
        }

        var internalId = oldDocument.GetValues(nameof(IndexBaseEntity.InternalId)).FirstOrDefault();
 
        writer.DeleteDocument(new Term(nameof(IndexBaseEntity.InternalId), internalId));
        writer.Flush(triggerMerge: true, applyAllDeletes: true);
        writer.Commit();
    }

    private Document GetDocumentById(Guid objectId)
    {
        // Opens a new searcher for each lookup and disposes it on return, so the lookup runs
        // against whatever the factory opens at that moment.
        using var writer = _indexAccessorFactory.CreateSearcher(true);
        return writer.GetDocumentById(objectId);
    }

    private void AddDocumentToIndex<T>(Document doc)
    {
        try
        {
            var writer = _indexAccessorFactory.CreateWriter();

            writer.AddDocument(doc);

            // Deletes are not forced to apply here, unlike the replace and delete paths, which
            // pass true.
            writer.Flush(triggerMerge: true, applyAllDeletes: false);

            writer.Commit();

            _logger.LogInformation("Adding document {DocumentName} to index.", doc.ToString());
        }
        catch (Exception e)
        {
            // Failures are logged as errors and swallowed, so HandleAction's own catch never sees
            // them.
            _logger.LogError("Could not add document {DocumentName} to index. Reason: {Message}", doc?.ToString(), e.Message);
        }
    }
    
}
