/*
 * Manages parameters owned by another object, which is identified by an ObjectType plus an
 * ObjectId, on top of a generic base entity service that handles mapping, create, update and
 * delete. Every key is built from object type, object id and parameter id, so a lookup only
 * matches under the owner it names. Listing filters by owner, then applies an optional name-prefix
 * search and sort, then pages. Bulk delete calls the single delete for each id in turn and counts
 * failures instead of stopping. Before a create, a test case owner is checked for existence
 * through a separate DI scope.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    [UnitOfWork]
    public class ParameterService : BaseEntityService<TestManagementDbContext, ParameterEntity, ParameterDto, ParameterKey>,
        IParameterService
    {
        private readonly ApplicationConfiguration _appConf;
        /// <summary>
        /// Used only to open a fresh DI scope when resolving ITestCaseService during owner
        /// validation.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public ParameterService(IDbContextProvider<TestManagementDbContext> dbContextProvider,
            IServiceUtilities<ParameterService> serviceUtilities, IOptions<ApplicationConfiguration> applicationConfiguration,
            IServiceScopeFactory serviceScopeFactory) : base(dbContextProvider, serviceUtilities)
        {
            _appConf = applicationConfiguration.Value;
            _serviceScopeFactory = serviceScopeFactory;
        }

        public async Task<PagingModel<ParameterDto>> GetAllByObjectIdAsync(ObjectType objectType, Guid objectId,
            PagingSortingSearchRequestModel requestModel)
        {
            // Both id and type must match, since the same ObjectId alone does not identify an
            // owner here.
            var parameters = GetQueryable().Where(x => x.ObjectId == objectId && x.ObjectType == objectType);
            // A whitespace-only search is ignored; otherwise it is a prefix match on Name, so
            // "Env" matches "EnvUrl" but not "MyEnv".
            if (!string.IsNullOrWhiteSpace(requestModel.Search))
                parameters = parameters.Where(x => x.Name.StartsWith(requestModel.Search));
            if (!string.IsNullOrWhiteSpace(requestModel.OrderBy))
            {
                parameters = parameters.Sort(requestModel.OrderBy);
            }

            // Top and Skip are applied to the already filtered and sorted query, and the results
            // are mapped to DTOs.
            return await PagingModel<ParameterDto>.PagingSkipTakeAsync(_mapper, parameters, requestModel.Top,
                requestModel.Skip);
        }

        public Task<ParameterDto> GetByIdObjectIdAsync(Guid id, ObjectType objectType, Guid objectId)
            => GetEntityAsDtoByIdAsync(new ParameterKey(objectType, objectId, id), true);

        public async Task<ParameterDto> CreateAsync(
            CreateParameter createParameter)
            => MapToDto(await CreateEntityAsync(createParameter));

        public Task DeleteAsync(DeleteParameter deleteParameter)
            => DeleteEntityAsync(deleteParameter,
                new ParameterKey(deleteParameter.ObjectType, deleteParameter.ObjectId, deleteParameter.Id));

        public async Task<BulkDeleteResponseDto> BulkDeleteAsync(BulkDeleteRequestDto bulkDeleteRequestDto, ObjectType objectType, Guid objectId)
        {
            // Runs before any delete, so a list rejected here deletes nothing.
            _appConf.ValidateBulkOperation(bulkDeleteRequestDto.Ids, ErrorCodes.Validation_BulkOperation_No_Parameter_Specified,
            ErrorCodes.Validation_BulkOperation_Max_Parameter_Count);
            var exceptions = new List<Exception>();

            foreach (var id in bulkDeleteRequestDto.Ids)
            {
                var delete = new DeleteParameter
                {
                    Id = id,
                    ObjectId = objectId,
                    ObjectType = objectType,
                    CorrelationId = _operationContextAccessor.OperationContext.CorrelationId
                };
                // Each delete has its own try, so one failure does not stop the remaining ids.
                try
                {
                    await DeleteAsync(delete);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            if (exceptions.Count > 0)
            {
                // The failures are only logged here, not rethrown.
                _logger.LogError("{Command}, Number of exceptions = {ErrorCount}, exceptions: {Errors}", nameof(DeleteParameter), exceptions.Count, exceptions);
            }

            // Passed is derived from the request length: with 5 ids and 2 failing deletes, the
            // response is Failed = 2 and Passed = 3. A duplicated id is counted once for each
            // occurrence.
            return new BulkDeleteResponseDto() { Failed = exceptions.Count, Passed = bulkDeleteRequestDto.Ids.Length - exceptions.Count };
        }

        public Task UpdateAsync(
            UpdateParameter updateParameter)
            => UpdateEntityAsync(updateParameter,
                new (updateParameter.ObjectType, updateParameter.ObjectId, updateParameter.Id));
        /// <summary>
        /// Matches on ObjectId only, so parameters with that id under any ObjectType are removed.
        /// If nothing matches, the range is empty and nothing is deleted.
        /// </summary>
        public async Task DeleteAllByObjectIdAsync(Guid objectId)
        {
            using var uow = CreateTransactionUow();
            var parameters = await GetQueryable().Where(c => c.ObjectId == objectId).ToListAsync(CancellationToken);
            GetEntitySet().RemoveRange(parameters);
            // Changes are written inside the transaction opened above, and CompleteAsync then
            // finalizes it.
            await uow.SaveChangesAsync(CancellationToken);
            await uow.CompleteAsync(CancellationToken);
        }

        protected override async Task OnBeforeCreate(ParameterEntity entity, Common.Messaging.ICommand command)
        {
            // Runs before the new entity is stored, so a missing owner stops the create.
            await ValidateObjectExists(entity.ObjectType, entity.ObjectId);
        }

        protected override System.Linq.Expressions.Expression<Func<ParameterEntity, bool>> GetEntityIdPredicate(ParameterKey id)
            => id.GetLogicPredicate();

        private async Task ValidateObjectExists(ObjectType objectType, Guid objectId)
        {
            // Only TestCase owners are checked. Any other object type passes without validation.
            switch (objectType)
            {
                case ObjectType.TestCase:
                    // The scope is disposed after the check, together with the service resolved
                    // from it.
                    using (var scope = _serviceScopeFactory.CreateScope())
                    {
                        var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();
                        try
                        {
                            var _ = await testCaseService.GetByIdAsync(objectId);
                        }
                        catch (Common.Exceptions.CustomNotFoundException)
                        {
                            // This replaces the test case's own not-found error with one that
                            // names the owner type and id, formatted with invariant culture.
                            throw new Common.Exceptions.CustomNotFoundException(
                                    string.Format(CultureInfo.InvariantCulture, ErrorCodes.NotFound_ObjectType_ObjectId, objectType, objectId));
                        }
                    }
                    break;
            }
        }

    }
}
