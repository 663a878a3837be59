/*
 * Gives cleanup facades a shared base. Subclasses implement the two CleanUpAsync overloads and
 * call the protected helpers to delete the attachments, custom field values and object labels tied
 * to an object. Each helper opens its own dependency injection scope, resolves one service from
 * it, awaits a single delete call and disposes the scope on return, so the scoped services last no
 * longer than that one call. The operation context accessor is kept so that label deletion can
 * pass the current correlation id.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public abstract class AbstractCleanupFacade : ICleanUpFacade
{
    /// <summary>
    /// Both dependencies are required. A null argument throws ArgumentNullException at construction
    /// instead of failing later inside a helper.
    /// </summary>
    protected AbstractCleanupFacade(IServiceScopeFactory serviceScopeFactory, IOperationContextAccessor operationContextAccessor)
    {
        ServiceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        OperationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
    }

    protected IServiceScopeFactory ServiceScopeFactory { get; }
    protected IOperationContextAccessor OperationContextAccessor { get; }

    public abstract Task CleanUpAsync(Guid objectId);
    public abstract Task CleanUpAsync(IEnumerable<Guid> objectIds);

    protected async Task CleanUpAttachmentsAsync(IEnumerable<Guid> objectIds)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var attachmentService = scope.ServiceProvider.GetRequiredService<IAttachmentService>();
        await attachmentService.BulkDeleteByObjectIdsAsync(objectIds);
    }

    protected async Task CleanUpCustomFieldValuesAsync(Guid objectId)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var customFieldValueService = scope.ServiceProvider.GetRequiredService<ICustomFieldValueService>();
        await customFieldValueService.DeleteAllByObjectIdAsync(objectId);
    }

    protected async Task CleanUpObjectLabelsAsync(Guid objectId)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var objectLabelService = scope.ServiceProvider.GetRequiredService<IObjectLabelService>();
        // The correlation id is read when this helper runs, not at construction, so it comes from
        // the operation active at that moment.
        await objectLabelService.DeleteAllByObjectIdAsync(objectId, OperationContextAccessor.OperationContext.CorrelationId);
    }
}
