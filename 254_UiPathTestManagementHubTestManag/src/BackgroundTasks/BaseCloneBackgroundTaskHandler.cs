/*
 * Copies the custom field values, non-system labels and attachments of a source object, identified
 * by args.SourceId, onto an already existing target object, and lets a caller set a project on a
 * scoped operation context. Each clone method is independent: it reads from the source through one
 * injected service and writes to targetId through that same service, awaiting each write in turn.
 * The generic T only has to be a reference type and is used solely as the type argument of
 * CloneBackgroundTaskArgs<T>, so the caller chooses the concrete arguments type.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

namespace UiPath.TestManagementHub.TestManagement.BackgroundTasks
{
    public class BaseCloneBackgroundTaskHandler<T> where T : class
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ICustomFieldValueService _customFieldValueService;
        private readonly IObjectLabelService _objectLabelService;
        private readonly IServiceProxy<IAttachmentService> _attachmentServiceProxy;

        public BaseCloneBackgroundTaskHandler(
            IServiceScopeFactory serviceScopeFactory,
            IObjectLabelService objectLabelService,
            ICustomFieldValueService customFieldValueService,
            IServiceProxy<IAttachmentService> attachmentServiceProxy
        )
        {
            // Every dependency is required: a null argument fails construction with
            // ArgumentNullException rather than a NullReferenceException later inside a clone
            // step.
            _serviceScopeFactory = serviceScopeFactory ?? throw new System.ArgumentNullException(nameof(serviceScopeFactory));
            _customFieldValueService = customFieldValueService ?? throw new System.ArgumentNullException(nameof(customFieldValueService));
            _attachmentServiceProxy = attachmentServiceProxy ?? throw new System.ArgumentNullException(nameof(attachmentServiceProxy));
            _objectLabelService = objectLabelService ?? throw new System.ArgumentNullException(nameof(objectLabelService));
        }

        public async Task AddTenantIdAndProjectId(Guid tenantId, Guid projectId)
        {
            // A new DI scope is created so that the scoped IOperationContextAccessor is resolved
            // from it, and the using declaration disposes the scope when the method returns.
            using var scope = _serviceScopeFactory.CreateScope();
            var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
            // WithProject is applied to the OperationContext of the accessor resolved from this
            // scope, and only projectId is passed to it.
            operationContextAccessor
                .OperationContext
                .WithProject(projectId);
        }

        /// <summary>
        /// Merges source values into the target by name. For example, with source {A=1, B=2} and
        /// target {A=0, C=5}, A is updated to 1, B is created with value 2, and C is left as it
        /// was, because nothing is ever deleted from the target.
        /// </summary>
        public async Task CloneCustomfieldVaules(CloneBackgroundTaskArgs<T> args, Guid targetId, UiPath.TestManagementHub.Common.Enums.ObjectType objectType)
        {
            var customFieldValuesSource = await _customFieldValueService.GetCustomFieldValues(args.SourceId);
            // The target values are read before the emptiness check, so both reads happen even
            // when there is nothing to copy.
            var customFieldValuesTarget = await _customFieldValueService.GetCustomFieldValues(targetId);

            var csValues = customFieldValuesSource;
            // A null or empty source list ends the method without any write to the target.
            if (csValues == null || !csValues.Any())
            {
                return;
            }

            // replace what is already there in target if present, add otherwise
            foreach (var customFieldValue in customFieldValuesSource)
            {
                // Each source value triggers a linear scan of the target list for a matching Name,
                // which decides whether to update or create.
                if (customFieldValuesTarget.Any(dto => dto.Name == customFieldValue.Name))
                {
                    var update = new UpdateCustomFieldValueByNameAndObjectId
                    {
                        Name = customFieldValue.Name,
                        Value = customFieldValue.Value,
                        ObjectId = targetId,
                        ObjectType = objectType,
                        CorrelationId = args.CorrelationId,
                    };

                    await _customFieldValueService.UpdateAsync(update);
                }
                else 
                {
                    var create = new CreateCustomFieldValue
                    {
                        Name = customFieldValue.Name,
                        Value = customFieldValue.Value,
                        ObjectId = targetId,
                        ObjectType = objectType,
                        CorrelationId = args.CorrelationId,
                    };

                    await _customFieldValueService.CreateAsync(create);
                }
            }
        }

        public async Task CloneLabels(CloneBackgroundTaskArgs<T> args, Guid targetId, UiPath.TestManagementHub.Common.Enums.ObjectType objectType)
        {
            var objectLabels = await _objectLabelService.GetLabelsByObjectIdAsync(args.SourceId);
            // Labels flagged as SystemLabel are filtered out and only the names of the rest are
            // sent, in one batch call for the target scoped to args.ProjectId. The Where/Select
            // query is deferred, so it is evaluated only when the service enumerates Labels.
            var createMultipleObjectLabels = new CreateMultipleObjectLabels
            {
                Labels = objectLabels.Where(u => !u.SystemLabel).Select(l => l.Name),
                ObjectId = targetId,
                ObjectType = objectType,
                ProjectId = args.ProjectId
            };
            await _objectLabelService.CreateMultipleLabelsForObjectAsync(createMultipleObjectLabels);
        }

        /// <summary>
        /// Each copy keeps the attachment's own ObjectType; only ObjectId is switched to targetId,
        /// while tenant, project and correlation values come from args.
        /// </summary>
        public async Task CloneDocuments(CloneBackgroundTaskArgs<T> args, Guid targetId)
        {
            var attachments = await _attachmentServiceProxy.Service.GetAttachmentsForObjectIdAsync(args.SourceId, null);
            foreach (var attachment in attachments)
            {
                var copyAttachment = new CopyAttachment()
                {
                    ObjectType = attachment.ObjectType,
                    ObjectId = targetId,
                    AttachmentSource = attachment.Source,
                    FileName = attachment.FileName,
                    FileSize = attachment.FileSize,
                    Location = attachment.Location,
                    CorrelationId = args.CorrelationId,
                    TenantId = args.TenantId,
                    ProjectId = args.ProjectId
                };

                // Copies are awaited one after another, so if one throws, the loop stops and any
                // copies already made stay on the target.
                await _attachmentServiceProxy.Service.CopyAsync(copyAttachment);
            }
        }
    }
}
