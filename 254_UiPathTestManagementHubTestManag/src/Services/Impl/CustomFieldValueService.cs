/*
 * Reads, creates, updates and deletes custom field values, each tied to an owning object by
 * ObjectId and ObjectType. It builds on a generic entity service that supplies querying, mapping,
 * logging and the message bus. Creation first confirms that the owning object exists in its own
 * table, and creates and updates can send a TrackModification message for that owner. Bulk
 * creation turns every definition of a project and object type into a new value holding its
 * default, inside one transaction unit of work, and bulk deletion removes all values of one object
 * the same way. Listing methods build one query from optional filters, then sort and page it.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{

    [UnitOfWork(true, null)]
    public sealed class CustomFieldValueService : BaseEntityWithIdService<TestManagementDbContext, CustomFieldValueEntity, CustomFieldValueDto>,
    ICustomFieldValueService
    {
        /// <summary>
        /// Supplies the field definitions that CreateCustomFieldsAsync turns into values; the
        /// constructor rejects null with ArgumentNullException.
        /// </summary>
        private readonly ICustomFieldDefinitionService _fieldDefinitionService;

        public CustomFieldValueService(IDbContextProvider<TestManagementDbContext> dbContextProvider,
                                       IServiceUtilities<CustomFieldValueService> serviceUtilities,
                                       ICustomFieldDefinitionService fieldDefinitionService)
            : base(dbContextProvider, serviceUtilities)
        {
            _fieldDefinitionService = fieldDefinitionService ?? throw new ArgumentNullException(nameof(fieldDefinitionService));
        }

        /// <summary>
        /// Error code for a missing value; the name-based update reuses it, so both not-found paths
        /// report the same code.
        /// </summary>
        protected override string ErrorMessageNotFound => ErrorCodes.NotFound_CustomFieldValue;

        public Task<CustomFieldValueDto> GetByIdAsync(Guid id)
            => GetEntityAsDtoByIdAsync(id);

        /// <summary>
        /// Public creation always sends modification tracking for the owner; bulk creation calls
        /// the private overload and may skip it.
        /// </summary>
        public async Task<CustomFieldValueDto> CreateAsync(CreateCustomFieldValue create)
            => await CreateAsync(create, trackModificationForObject: true);

        private async Task<CustomFieldValueDto> CreateAsync(CreateCustomFieldValue create, bool trackModificationForObject)
        {
            // Tracking is sent only after the entity has been created, so a failed create or
            // existence check sends no message.
            var entity = await CreateEntityAsync(create);

            if (trackModificationForObject)
            {
                await TrackObjectModification(create.ObjectType, create.ObjectId);
            }

            return MapToDto(entity);
        }

        /// <summary>
        /// Casts the command to CreateCustomFieldValue, so any other command type reaching this
        /// override throws InvalidCastException.
        /// </summary>
        protected override async Task OnBeforeCreate(CustomFieldValueEntity entity, ICommand command)
            => await CheckObjectExistence((CreateCustomFieldValue)command);

        private async Task CheckObjectExistence(CreateCustomFieldValue create)
        {
            // Picks the table by ObjectType and only asks whether a row with that id exists; an
            // ObjectType outside the eight handled cases throws ArgumentOutOfRangeException before
            // any query runs.
            var found = create.ObjectType switch
            {
                ObjectType.TestCase => await GetQueryable<TestCaseEntity>().AnyAsync(c => c.Id == create.ObjectId, CancellationToken),
                ObjectType.Requirement => await GetQueryable<RequirementEntity>().AnyAsync(c => c.Id == create.ObjectId, CancellationToken),
                ObjectType.TestSet => await GetQueryable<TestSetEntity>().AnyAsync(c => c.Id == create.ObjectId, CancellationToken),
                ObjectType.Project => await GetQueryable<ProjectEntity>().AnyAsync(c => c.Id == create.ObjectId, CancellationToken),
                ObjectType.TestExecution => await GetQueryable<TestExecutionEntity>().AnyAsync(c => c.Id == create.ObjectId, CancellationToken),
                ObjectType.TestStepLog => await GetQueryable<TestStepLogEntity>().AnyAsync(c => c.Id == create.ObjectId, CancellationToken),
                ObjectType.TestCaseLog => await GetQueryable<TestCaseLogEntity>().AnyAsync(c => c.Id == create.ObjectId, CancellationToken),
                ObjectType.Defect => await GetQueryable<DefectEntity>().AnyAsync(c => c.Id == create.ObjectId, CancellationToken),
                _ => throw new ArgumentOutOfRangeException()
            };

            // A missing owner becomes a not-found error carrying both id and type; for example, a
            // TestCase id with no TestCase row fails even if a Defect row has that id.
            if (!found)
            {
                throw new CustomNotFoundException(ErrorCodes.Validation_TestManagement_ObjectId_NotFound, new Dictionary<string, object>
                {
                    { "id", create.ObjectId },
                    { "objectType", create.ObjectType }
                });
            }
        }

        private async Task TrackObjectModification(ObjectType objectType, Guid objectId)
        {
            // The command carries only the owner's type and id, and UseCommandContext is applied
            // with the operation context accessor before it goes on the service bus.
            var trackModification = new TrackModification
            {
                ObjectType = objectType,
                ObjectId = objectId,
            }.UseCommandContext(_operationContextAccessor);

            await _simpleServiceBus.Send<TrackModification>(trackModification);
        }

        public async Task DeleteAsync(Guid id)
            => await DeleteEntityAsync(null, id);

        public async Task<CustomFieldValueDto> UpdateAsync(UpdateCustomFieldValue update)
        {
            var entity = await UpdateEntityAsync(update, update.Id, true);
            // Tracking reads ObjectType and ObjectId from the updated entity rather than from the
            // command.
            await TrackObjectModification(entity.ObjectType, entity.ObjectId);
            return MapToDto(entity);
        }

        public async Task<CustomFieldValueDto> UpdateAsync(UpdateCustomFieldValueByNameAndObjectId update)
        {
            // Matches on ObjectId and Name only; the command's ObjectType appears just in the log
            // and the error. When several values share that pair, the most recently created one is
            // chosen, so with two "Priority" values the later one is updated.
            var customFieldEntity = GetQueryable()
                .Where(entity => entity.ObjectId == update.ObjectId && entity.Name == update.Name)
                .OrderByDescending(entity => entity.Created)
                .FirstOrDefault();

            if (customFieldEntity is null)
            {
                _logger.LogInformation("Entity {typeName} not found for ObjectId '{objectId}' (of type: {objectType}) and Name: {customFieldName}.", typeof(CustomFieldValueEntity).FullName, update.ObjectId, update.ObjectType.ToString(), update.Name);
                var exceptionParameters = new Dictionary<string, object>
                {
                    { "objectId", update.ObjectId },
                    { "name", update.Name },
                    { "objectType", update.ObjectType },
                };

                throw new CustomNotFoundException(ErrorMessageNotFound, exceptionParameters);
            }

            // The command is mapped to the by-id form and given the found Id, so the regular
            // update path, including modification tracking, does the work.
            var entityToUpdate = _mapper.Map<UpdateCustomFieldValue>(update);
            entityToUpdate.Id = customFieldEntity.Id;
            return await UpdateAsync(entityToUpdate);
        }

        public async Task<IEnumerable<CustomFieldValueDto>> GetCustomFieldValues(Guid sourceId)
        {
            // Loads every value of the object with no type filter or paging; mapping to DTOs
            // happens lazily when the result is enumerated, and again on each enumeration.
            var customFieldValues = await GetQueryable()
                .Where(c => c.ObjectId == sourceId)
                .ToListAsync();

            return customFieldValues
                .Select(entity => _mapper.Map<CustomFieldValueDto>(entity));
        }

        public async Task<PagingModel<CustomFieldValueDto>> GetAsync(CustomFieldValueRequestModel request)
        {
            var customFieldValues = GetQueryable()
                .Where(c => c.ObjectId == request.ObjectId);

            // A search shorter than three characters, or null, is ignored: "ab" keeps all names,
            // while "abc" keeps only names starting with "abc".
            if (request.Search?.Length >= 3)
                customFieldValues = customFieldValues.Where(c => c.Name.StartsWith(request.Search));

            if (!string.IsNullOrWhiteSpace(request.OrderBy))
            {
                // Sorting happens after filtering and only when OrderBy has non-whitespace text;
                // Top and Skip then page the filtered query.
                customFieldValues = customFieldValues.Sort(request.OrderBy);
            }

            return await PagingModel<CustomFieldValueDto>.PagingSkipTakeAsync(_mapper, customFieldValues, request.Top, request.Skip, CancellationToken);
        }

        /// <summary>
        /// Like GetAsync, with each criterion applied only when given; a value belongs to a project
        /// through the project's definition of the same name and object type.
        /// </summary>
        public async Task<PagingModel<CustomFieldValueDto>> GetFilteredAsync(CustomFieldValueFilteredRequestModel request)
        {
            var customFieldValues = GetQueryable();

            // Each given criterion narrows the query further; with no criteria the whole table is
            // sorted and paged.
            if (request.ObjectId.HasValue)
                customFieldValues = customFieldValues.Where(c => c.ObjectId == request.ObjectId.Value);

            if (request.ObjectType.HasValue)
                customFieldValues = customFieldValues.Where(c => c.ObjectType == request.ObjectType.Value);

            if (request.ProjectId.HasValue)
            {
                // The definition query stays an IQueryable, so it becomes a subquery of the single
                // database query rather than being loaded first.
                var definitions = GetQueryable<CustomFieldDefinitionEntity>().Where(d => d.ProjectId == request.ProjectId.Value);
                customFieldValues = customFieldValues.Where(c => definitions.Any(d => d.Name == c.Name && d.ObjectType == c.ObjectType));
            }

            if (request.Search?.Length >= 3)
                customFieldValues = customFieldValues.Where(c => c.Name.StartsWith(request.Search));

            if (!string.IsNullOrWhiteSpace(request.OrderBy))
            {
                customFieldValues = customFieldValues.Sort(request.OrderBy);
            }

            return await PagingModel<CustomFieldValueDto>.PagingSkipTakeAsync(_mapper, customFieldValues, request.Top, request.Skip, CancellationToken);
        }

        public async Task CreateCustomFieldsAsync(CreateCustomFields createCommand, bool trackModificationForObject = false)
        {
            // Top is set high so that a single page returns every definition of the project and
            // object type.
            var definitionRequestModel = new CustomFieldDefinitionRequestModel
            {
                ProjectId = createCommand.ProjectId,
                ObjectType = createCommand.ObjectType,
                Top = 1000000,
                Skip = 0
            };

            var definitionsResult = await _fieldDefinitionService.GetAsync(definitionRequestModel);
            var definitions = definitionsResult.Items;

            // Every value is created inside this unit of work, and CompleteAsync runs only after
            // the loop ends; if any create throws, such as when the owner does not exist, the
            // finally block disposes it without completing.
            var uow = CreateTransactionUow();

            try
            {
                foreach (var definition in definitions)
                {
                    // Each value starts as the definition's default and shares the caller's
                    // CorrelationId.
                    var create = new CreateCustomFieldValue
                    {
                        CorrelationId = createCommand.CorrelationId,
                        Name = definition.Name,
                        ObjectType = createCommand.ObjectType,
                        ObjectId = createCommand.ObjectId,
                        Value = definition.DefaultValue,
                    };

                    // Tracking defaults to off here, unlike the public CreateAsync; when on, one
                    // message is sent per created value.
                    await CreateAsync(create, trackModificationForObject);
                }

                await uow.CompleteAsync(CancellationToken);
            }
            finally
            {
                uow?.Dispose();
            }
        }

        public async Task DeleteAllByObjectIdAsync(Guid id)
        {
            var uow = CreateTransactionUow();

            try
            {
                // Values are fully loaded before removal, with .Result waiting on the query; an
                // object with no values completes with nothing removed.
                var values = GetQueryable()
                    .Where(c => c.ObjectId == id)
                    .ToListAsync(CancellationToken);

                GetEntitySet().RemoveRange(values.Result);
                // Removal and completion share one unit of work, so completion is skipped if
                // loading or removal throws.
                await uow.CompleteAsync(CancellationToken);
            }
            finally
            {
                uow?.Dispose();
            }
        }
    }
}
