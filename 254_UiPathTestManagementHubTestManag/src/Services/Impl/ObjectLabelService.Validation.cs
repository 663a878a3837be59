/*
 * Checks and normalizes bulk label commands for the object-label service, and adds small helpers
 * for tracking changes and creating label entities. SanitizeInput rewrites a command's object ids
 * and labels in place. The Validate methods then throw CustomInvalidOperationException with
 * ValidationError at the first broken rule. For BulkRemoveLabels, ValidateCommand checks the
 * project, then the objects, then the labels. The create helpers pair each CreateObjectLabel
 * command with its mapped entity, so the before and after hooks receive both.
 */
using System.Globalization;
using AutoMapper;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class ObjectLabelService : BaseEntityWithIdService<TestManagementDbContext, ObjectLabelEntity, ObjectLabelDto>, IObjectLabelService, IObjectLabelSharedService
    {
        
        private void ValidateCommand(BulkRemoveLabels command)
        {
            ValidateProject(command);
        
            ValidateObjects(command);
        
            // Labels are required only when specific labels are being removed; with
            // RemoveAllLabels set, a null or empty label list is accepted.
            if (!command.RemoveAllLabels)
            {
                ValidateLabels(command);
            }
        }
        
        private void ValidateObjects(BulkLabelsOperationBase command)
        {
            // A null list and an empty list are rejected the same way, with a message chosen by
            // object type.
            if (command.ObjectIds == null || !command.ObjectIds.Any())
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError, GetNoObjectSpecifiedMessage(command.ObjectType));
            }
        
            // The limit is inclusive: with a maximum of 100, 100 ids pass and 101 throw, and the
            // maximum is formatted into the message with InvariantCulture.
            if (command.ObjectIds.Count() > _applicationConfiguration.MaxObjectCountPerRequest)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError, string.Format(CultureInfo.InvariantCulture, GetMaxObjectCountMessage(command.ObjectType), _applicationConfiguration.MaxObjectCountPerRequest));
            }
        }
        
        private void ValidateLabels(BulkLabelsOperationBase command)
        {
            if (command.Labels == null || !command.Labels.Any())
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError, ErrorCodes.Validation_BulkLabelsOperation_No_Labels_Specified);
            }
        
            // Only the number of labels in the command is counted against MaxItemCountPerObject,
            // not labels already on the objects.
            if (command.Labels.Count() > _applicationConfiguration.MaxItemCountPerObject)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError, string.Format(CultureInfo.InvariantCulture, ErrorCodes.Validation_BulkOperation_Max_Labels_Per_Object_Count, _applicationConfiguration.MaxItemCountPerObject));
            }
        }
        
        private static void ValidateProject(BulkLabelsOperationBase command)
        {
            // Only Guid.Empty is rejected here; this check does not look at whether the project
            // exists.
            if (command.ProjectId == Guid.Empty)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError, ErrorCodes.Validation_BulkLabelsOperation_Project_Id_Not_Specified);
            }
        }
        
        private static void SanitizeInput(BulkLabelsOperationBase command)
        {
            // For project-level operations the target is the project itself, so any object ids
            // that were supplied are replaced by the single ProjectId.
            if (command.ObjectType == ObjectType.Project)
            {
                command.ObjectIds = new List<Guid> { command.ProjectId };
            }
            else
            {
                command.ObjectIds = command.ObjectIds?.Distinct().ToList();
            }
        
            // Empty guids are dropped after duplicates are removed, so [A, A, Empty] becomes [A];
            // if every id was empty, the list ends up empty and ValidateObjects rejects it.
            command.ObjectIds = command.ObjectIds?.Where(objectId => objectId != Guid.Empty).ToList();
            // Labels are deduplicated case-insensitively under the current culture, so "Smoke" and
            // "smoke" collapse to the first one seen; a null list stays null.
            command.Labels = command.Labels?.Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
        }
        
        private static string GetMaxObjectCountMessage(ObjectType objectType)
        {
            // The switch has no default arm, so an ObjectType value that is not listed throws
            // SwitchExpressionException at runtime.
            return objectType switch
            {
                ObjectType.TestCase => ErrorCodes.Validation_BulkOperation_Max_TestCase_Count,
                ObjectType.TestSet => ErrorCodes.Validation_BulkOperation_Max_TestSet_Count,
                ObjectType.TestExecution => ErrorCodes.Validation_BulkOperation_Max_TestExecution_Count,
                ObjectType.Requirement => ErrorCodes.Validation_BulkOperation_Max_Requirement_Count,
                ObjectType.Project => ErrorCodes.Validation_BulkOperation_Max_Project_Count
            };
        }

        private static string GetNoObjectSpecifiedMessage(ObjectType objectType)
        {
            // Project has no arm here, so a Project command reaching this path throws
            // SwitchExpressionException instead of returning a message.
            return objectType switch
            {
                ObjectType.TestCase => ErrorCodes.Validation_BulkLabelsOperation_No_TestCase_Specified,
                ObjectType.TestSet => ErrorCodes.Validation_BulkLabelsOperation_No_TestSet_Specified,
                ObjectType.TestExecution => ErrorCodes.Validation_BulkLabelsOperation_No_TestExecution_Specified,
                ObjectType.Requirement => ErrorCodes.Validation_BulkLabelsOperation_No_Requirement_Specified
            };
        }

        private async Task TrackObjectModification(ObjectType objectType, Guid objectId)
        {
            // The command takes the current operation context before it is sent; awaiting the send
            // lets any failure reach the caller.
            TrackModification command = new TrackModification
            {
                ObjectType = objectType,
                ObjectId = objectId
            }.UseCommandContext(_operationContextAccessor);

            await _simpleServiceBus.Send<TrackModification>(command);
        }

        private (CreateObjectLabel Command, ObjectLabelEntity Entity) CreateEntityFromCommand(CreateObjectLabel command)
        {
            // The command is mapped into a fresh entity, then tenant and insert metadata are
            // stamped from the operation context; the original command is returned alongside the
            // entity.
            var entity = _mapper.Map(command, new ObjectLabelEntity());

            entity.WithTenantId(_operationContextAccessor);
            entity.AsInserted(_operationContextAccessor);

            return (command, entity);
        }

        /// <summary>
        /// These adapters unpack the tuple into the hooks' (entity, command) argument order.
        /// </summary>
        private Task RunBeforeCreate((CreateObjectLabel Command, ObjectLabelEntity Entity) elem)
            => OnBeforeCreate(elem.Entity, elem.Command);

        private Task RunAfterCreate((CreateObjectLabel Command, ObjectLabelEntity Entity) elem)
            => OnAfterCreate(elem.Entity, elem.Command);
    }
}
