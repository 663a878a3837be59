/*
 * Reacts to attachment events and parent-object deletion events on the simple service bus.
 * Created-or-updated and deleted attachment events send a TrackModification command for the owning
 * object. Created-or-updated events can also trigger post-upload processing. Deleted requirements
 * and test sets are mapped to a DeleteAttachmentByObjectId command, so their attachments are
 * removed. Per-message services come from a new DI scope created inside each call, while the bus,
 * mapper and context accessor live as long as the handler.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.Events;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Attachment.Services;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Attachment.Handlers;

using System;
using AutoMapper;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;

public class AttachmentHandler 
    : BaseEventHandler
    , IHandle<AttachmentCreatedOrUpdated>
    , IHandle<AttachmentDeleted>
    , IHandle<RequirementDeleted>
    , IHandle<TestSetDeleted>
    , ISubscriberRegistrar
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IMapper _mapper;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly ISimpleServiceBus _simpleServiceBus;

    public AttachmentHandler(ISimpleServiceBus simpleServiceBus, IServiceScopeFactory serviceScopeFactory, IMapper mapper, IOperationContextAccessor operationContextAccessor)
        : base(simpleServiceBus)
    {
        _simpleServiceBus = simpleServiceBus;
        _serviceScopeFactory = serviceScopeFactory;
        _mapper = mapper;
        _operationContextAccessor = operationContextAccessor;
    }

    public async Task Handle(AttachmentCreatedOrUpdated message)
    {
        // Tracking runs before the early return, so every created-or-updated event marks its
        // object as modified, even when no post-upload work follows.
        await TrackObjectModification(message.ObjectType, message.ObjectId);

        if (!message.NeedsPostUploadTreatment) return;

        // A new scope for each message gives the post-processing service its own scoped
        // dependencies, and they are disposed when the method returns.
        using var scope = _serviceScopeFactory.CreateScope();

        var postProcessingService = scope.ServiceProvider.GetRequiredService<IPostProcessingService>();
        await postProcessingService.ProcessAsync(message);
    }

    public async Task Handle(AttachmentDeleted message)
    {
        // When the owning object was itself deleted, there is nothing left to mark as modified, so
        // tracking is skipped.
        if (message.IsObjectDeleted) return;

        await TrackObjectModification(message.ObjectType, message.ObjectId);
    }

    public async Task Handle(RequirementDeleted message)
    {
        // The mapped command gets the current operation context from the accessor before it is
        // handed to the attachment service.
        var cmd = _mapper.Map<DeleteAttachmentByObjectId>(message).UseCommandContext(_operationContextAccessor);
        await DeleteByObjectIdAsync(cmd);
    }

    public async Task Handle(TestSetDeleted message)
    {
        var cmd = _mapper.Map<DeleteAttachmentByObjectId>(message).UseCommandContext(_operationContextAccessor);
        await DeleteByObjectIdAsync(cmd);
    }

    private async Task DeleteByObjectIdAsync(DeleteAttachmentByObjectId cmd)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var attachmentService = scope.ServiceProvider.GetRequiredService<IAttachmentService>();
        await attachmentService.DeleteByObjectIdAsync(cmd);
    }

    private async Task TrackObjectModification(ObjectType objectType, Guid objectId)
    {
        // The tracking command carries only the object's type and id, plus the operation context,
        // and is sent on the same bus the handler listens to.
        var trackModification = new TrackModification
        {
            ObjectType = objectType,
            ObjectId = objectId,
        }.UseCommandContext(_operationContextAccessor);

        await _simpleServiceBus.Send(trackModification);
    }

    /// <summary>
    /// These explicit interface members pass start and stop on to BaseEventHandler, so subscription
    /// is driven through ISubscriberRegistrar.
    /// </summary>
    void ISubscriberRegistrar.StartSubscribing()
    {
        base.StartSubscribing();
    }

    void ISubscriberRegistrar.StopSubscribing()
    {
        base.StopSubscribing();
    }
}
