/*
 * Applies execution-result commands and messages to ExecutionResultEntity rows through the
 * inherited entity service, which provides the find, create, update and delete paths.
 * OnAfterCreate publishes an ExecutionResultCreated event built from the create command.
 * OnBeforeUpdateAndMap keeps the stored ExecutionFinished when an update leaves it empty.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Domain;
using UiPath.TestManagementHub.Reporting.Persistence;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Reporting.Abstractions.Events;

namespace UiPath.TestManagementHub.Reporting.Services.Impl
{
    [UnitOfWork]
    public class ResultWriter : BaseEntityWithIdService<ReportingDbContext, ExecutionResultEntity, ExecutionResultEntity>, IResultWriter
    {
        public ResultWriter(IDbContextProvider<ReportingDbContext> dbContextProvider, IServiceUtilities<ResultWriter> serviceUtilities)
            : base(dbContextProvider, serviceUtilities)
        {
        }

        /// <summary>
        /// Supplies the not-found error code to the base service's lookups.
        /// </summary>
        protected override string ErrorMessageNotFound { get => ErrorCodes.NotFound_ExecutionResult; }

        /// <summary>
        /// The loaded entity is tracked, so assigning ReportingDate on it is picked up
        /// and written when the unit of work completes.
        /// </summary>
        public async Task SetReportingDate(TestExecutionReportingDateChanged message)
        {
            using (var uow = CreateTransactionUow())
            {
                // There is no null check here, unlike the lookup in
                // CreateExecutionResultIfNotPresentAsync that passes false, so a missing id is
                // left to the lookup's default handling.
                var testExecution = await FindEntityByIdAsync(message.Id);
                testExecution.ReportingDate = message.ReportingDate;
                await uow.CompleteAsync(CancellationToken);
            }
        }

        public Task CreateExecutionResultAsync(CreateExecutionResult createExecutionResult)
            => CreateEntityAsync(createExecutionResult);

        public async Task CreateExecutionResultIfNotPresentAsync(CreateExecutionResult createExecutionResult)
        {
            // this can happen when we digest FINISH test runs event from testManagement(CI) while we miss the ReCREATE
            var existingEntity = await FindEntityByIdAsync(createExecutionResult.TestExecutionId, false);
            // Only a missing row leads to creation, so a repeated create for the same
            // TestExecutionId leaves the existing counts unchanged.
            if (existingEntity is null)
            {
                await CreateExecutionResultAsync(createExecutionResult);
            }
        }

        /// <summary>
        /// Rows are keyed by TestExecutionId, so it serves as the id for delete and update.
        /// </summary>
        public Task DeleteExecutionResultAsync(DeleteExecutionResult deleteExecutionResult)
            => DeleteEntityAsync(deleteExecutionResult, deleteExecutionResult.TestExecutionId);

        public Task UpdateExecutionResultAsync(UpdateExecutionResult updateExecutionResult)
            => UpdateEntityAsync(updateExecutionResult, updateExecutionResult.TestExecutionId);

        protected override Task OnAfterCreate(ExecutionResultEntity entity, ICommand command)
        {
            // The event is built from the command, not from the saved entity.
            return PublishFromAsync<ExecutionResultCreated>(command);
        }

        protected override Task OnBeforeUpdateAndMap(ExecutionResultEntity entity, ICommand command)
        {
            // For example, an update with ExecutionFinished null on an entity finished at 10:00
            // keeps 10:00 instead of mapping null over it.
            if (command is UpdateExecutionResult updateExecutionResult)
            {
                // can happen if test runner doesn't set execution finished
                updateExecutionResult.ExecutionFinished ??= entity.ExecutionFinished;
            }

            return Task.CompletedTask;
        }
    }
}
