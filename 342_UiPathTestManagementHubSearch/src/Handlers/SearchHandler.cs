/*
 * Keeps a search index in step with test-management events. Each create, update and delete event
 * for test cases, requirements and test sets is passed straight to the matching
 * ISearchServiceWrite call. Label created and deleted events go through a locker before the
 * service changes a document's labels. Starting and stopping bus subscription is done through the
 * ISubscriberRegistrar interface, which forwards to the base handler, and GetEventTypes reports
 * the base handler's event types.
 */
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.Search.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
namespace UiPath.TestManagementHub.Search.Handlers;
public class SearchHandler : BaseEventHandler,
                             IHandle<TestCaseCreated>,
                             IHandle<RequirementCreated>,
                             IHandle<TestCaseUpdated>,
                             IHandle<RequirementUpdated>,
                             IHandle<ObjectLabelCreated>,
                             IHandle<ObjectLabelDeleted>,
                             IHandle<TestSetCreated>,
                             IHandle<TestSetUpdated>,
                             IHandle<TestCaseDeleted>,
                             IHandle<RequirementDeleted>,
                             IHandle<TestSetDeleted>,
                             ISubscriberRegistrar
{
    private readonly ISearchServiceWrite _searchServiceWrite;
    /// <summary>
    /// Created per handler instance and used only by the two label handlers, so label adds and
    /// removes share one locker while all other events write without locking.
    /// </summary>
    private readonly ISynchronizer _semaphoreSlimLocker;
    public SearchHandler(ISimpleServiceBus simpleServiceBus, ISearchServiceWrite searchServiceWrite) : base(simpleServiceBus)
    {
        // A null write service fails at construction rather than on the first event.
        _searchServiceWrite = searchServiceWrite ?? throw new ArgumentNullException(nameof(searchServiceWrite));
        _semaphoreSlimLocker = new SemaphoreSlimLocker();
    }
    public virtual IEnumerable<Type> GetEventTypes()
    {
        return base.GetEventTypes();
    }
    /// <summary>
    /// Returns the service's task without awaiting it, so a failure surfaces to whoever awaits the
    /// handler; the same holds for every non-label handler.
    /// </summary>
    public Task Handle(TestCaseCreated message)
    {
        return _searchServiceWrite.AddDocumentToIndex(message);
    }
    public Task Handle(TestCaseUpdated message)
    {
        return _searchServiceWrite.UpdateDocumentInIndex(message);
    }
    public Task Handle(RequirementCreated message)
    {
        return _searchServiceWrite.AddDocumentToIndex(message);
    }
    public Task Handle(RequirementUpdated message)
    {
        return _searchServiceWrite.UpdateDocumentInIndex(message);
    }
    public async Task Handle(ObjectLabelCreated message)
    {
        // The callback ignores its ct argument, and 10000 is passed as the lock's timeout value;
        // the await keeps the handler's task pending until the label write inside the lock has
        // finished.
        await _semaphoreSlimLocker.LockAsync(async ct =>
        {
            await _searchServiceWrite.AddObjectLabelToDocument(message);
        }, 10000);
    }
    public async Task Handle(ObjectLabelDeleted message)
    {
        await _semaphoreSlimLocker.LockAsync(async ct =>
        {
            await _searchServiceWrite.RemoveObjectLabelFromDocument(message);
        }, 10000);
    }
    public Task Handle(TestSetCreated message)
    {
        return _searchServiceWrite.AddDocumentToIndex(message);
    }
    public Task Handle(TestSetUpdated message)
    {
        return _searchServiceWrite.UpdateDocumentInIndex(message);
    }
    public Task Handle(TestSetDeleted message)
    {
        return _searchServiceWrite.DeleteDocumentIndex(message);
    }

    public Task Handle(TestCaseDeleted message)
    {
        return _searchServiceWrite.DeleteDocumentIndex(message);
    }

    public Task Handle(RequirementDeleted message)
    {
        return _searchServiceWrite.DeleteDocumentIndex(message);
    }
    /// <summary>
    /// Explicit implementations: StartSubscribing and StopSubscribing are reachable only through
    /// ISubscriberRegistrar, and they just forward to the base class.
    /// </summary>
    void ISubscriberRegistrar.StartSubscribing() => base.StartSubscribing();
    void ISubscriberRegistrar.StopSubscribing() => base.StopSubscribing();
}
