using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Search.Services;

public interface ISearchServiceWrite
{
    /// <summary>
    /// Generic over the event type, so each event type must be supported by the implementation.
    /// </summary>
    Task AddDocumentToIndex<T>(T @event);
	Task UpdateDocumentInIndex<T>(T @event);

	/// <summary>
	/// Determines if the service is available for search or background indexing
	/// </summary>
	/// <returns>An instance of <see cref="bool"/></returns>
	bool ServiceAvailable();
    
    /// <summary>
    /// Attaches an <see cref="ObjectLabelCreated"/> event's label to the affected object's document. 
    /// </summary>
    /// <param name="event">Target <see cref="ObjectLabelCreated"/> event.</param>
    Task AddObjectLabelToDocument(ObjectLabelCreated @event);
    
    /// <summary>
    /// Removes an <see cref="ObjectLabelDeleted"/> event's label from the affected object's document. 
    /// </summary>
    /// <param name="event">Target <see cref="ObjectLabelDeleted"/> event.</param>
    Task RemoveObjectLabelFromDocument(ObjectLabelDeleted @event);
    
    /// <summary>
    /// The user id is passed in, and SearchIndexEntity records DoneBy, so the caller's identity
    /// should be supplied rather than an empty Guid.
    /// </summary>
    void DropIndex(Guid userId);
    /// <summary>
    /// Removes the document for the object named by the event from the index.
    /// </summary>
    Task DeleteDocumentIndex<T>(T @event);
}
