/*
 * Tracks LLM activity records that record AI work on an object such as a requirement, and
 * schedules the background task that generates test cases for a requirement. Create, update,
 * delete and lookup go through the base entity service helpers and AutoMapper. The enqueue method
 * keeps a pending activity while background tasks for it are still queued or running. Otherwise it
 * replaces that activity with a new pending one whose Id becomes the new task's correlation id.
 * Purging removes expired activities of one object type in a transaction with retries, and a
 * successful activity's stored response can be read back as parsed test cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.Commands;
using UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;
using UiPath.TestManagementHub.AISolutions.Abstractions.Enums;
using UiPath.TestManagementHub.AISolutions.Abstractions.PurgeActivityOptions;
using UiPath.TestManagementHub.AISolutions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Domain;
using UiPath.TestManagementHub.AISolutions.Persistence;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.AISolutions.Services.Impl
{
    [UnitOfWork]
    public class LlmActivityService : BaseEntityWithIdService<AISolutionsDbContext, LlmActivityEntity, LlmActivityDto>, ILlmActivityService
    {
        /// <summary>
        /// Background task queue; activity Ids serve as correlation ids, so the number of live
        /// tasks per activity can be looked up later.
        /// </summary>
        private readonly IBackgroundTaskService<AISolutionsBackgroundTask> _backgroudTaskService;
        public LlmActivityService(IDbContextProvider<AISolutionsDbContext> dbContextProvider, IServiceUtilities<LlmActivityService> serviceUtilities, IBackgroundTaskService<AISolutionsBackgroundTask> backgroudTaskService) : base(dbContextProvider, serviceUtilities) 
        {
            _backgroudTaskService = backgroudTaskService;
        }

        public async Task<LlmActivityDto> CreateLlmActivityAsync(CreateLlmActivityCommand command)
        {
            var entity = await CreateEntityAsync(command);
            return MapToDto(entity);
        }

        public async Task<LlmActivityDto> UpdateLlmActivityAsync(UpdateLlmActivityCommand command)
        {
            var entity = await UpdateEntityAsync(command, command.Id, true);
            return MapToDto(entity);
        }

        public async Task DeleteLlmActivityAsync(DeleteLlmActivityCommand command)
        {
            await DeleteEntityAsync(command, command.Id, true);
        }

        public async Task<List<LlmActivityDto>> GetByObjectIdAsync(Guid objectId)
        {
            // Returns every activity for the object, whatever its type or status, and an empty
            // list when there are none.
            var existingActivities = await GetQueryable<LlmActivityEntity>().Where(entity => entity.ObjectId == objectId).ToListAsync(CancellationToken);
            return _mapper.Map<List<LlmActivityDto>>(existingActivities);
        }

        public async Task<LlmActivityDto> EnqueueGenerateTestCasesTaskAsync(GenerateTestCasesForRequirement message)
        {
            var existingActivities = await GetByObjectIdAsync(message.RequirementId);
            // find pending or processing activity
            var pendingActivity = existingActivities.Find(x => x.ActivityStatus == ActivityStatus.Pending);
            // Only the first Pending activity found is checked; activities in any other status do
            // not block a new request.
            if (pendingActivity != null)
            {
                // If the status is pending, but there are no jobs, re-kick off the job
                var count = await _backgroudTaskService.GetTaskCountByCorrelationIdAsync(pendingActivity.Id, default);
                // Ready, acquired and running tasks all count as live work: for example 0 ready, 0
                // acquired and 1 running gives 1, so the existing activity is returned and no
                // duplicate task is queued.
                var totalCount = count.ReadyCount + count.AcquiredCount + count.RunningCount;
                if (totalCount > 0) 
                {
                    return pendingActivity;
                }
                else
                {
                    // A total of zero means no task is working for this pending activity, so it is
                    // deleted and a fresh activity and task are created below.
                    await DeleteLlmActivityAsync(new DeleteLlmActivityCommand() { Id = pendingActivity.Id }.UseCommandContext(_operationContextAccessor));
                }
            }

            var newActivity = await CreateLlmActivityAsync(new CreateLlmActivityCommand()
            {
                ObjectId = message.RequirementId,
                ObjectType = ObjectType.Requirement,
                ActivityStatus = ActivityStatus.Pending,
            }.UseCommandContext(_operationContextAccessor));

            // MaxRetries is 1 and Timeout is 10 minutes. The correlation id is the new activity's
            // Id, which is what the count check above queries on later calls for the same
            // requirement.
            await _backgroudTaskService.EnqueueAsync<GenerateTestCasesBackgroundTaskHandler>(new GenerateTestCasesBackgroundTaskArgs()
            {
                RequirementId = message.RequirementId,
                ProjectId =  _operationContextAccessor.OperationContext.ProjectId.Value,
                LlmActivityId = newActivity.Id,
                UserContext = _operationContextAccessor.OperationContext.UserContext,
                AccountId = _operationContextAccessor.OperationContext.AccountKey.Value,
                AccountName = _operationContextAccessor.OperationContext.AccountName,
                TenantName = _operationContextAccessor.OperationContext.TenantName
            },
            new BackgroundTaskOptions()
            {
                ScheduledTime = DateTime.UtcNow,
                TenantId = _operationContextAccessor.OperationContext.TenantKey.Value,
                MaxRetries = 1,
                Timeout = TimeSpan.FromMinutes(10),
                CorrelationId = newActivity.Id
            });
            // The caller gets the activity in Pending status straight away; the generation itself
            // runs later in the background handler.
            return newActivity;
        }

        public async Task PurgeAsync(PurgeAIActivityOptions activityOption)
        {
            // The whole load-and-delete runs again on concurrency conflicts or errors that
            // ShouldRetry accepts, and each attempt re-queries the current rows.
            await Retry.IfThrowsAsync(async () =>
            {
                // A row expires once its creation time plus ExpirationInDays is at or before now:
                // with ExpirationInDays 30, a row created 31 days ago is removed and one created
                // 29 days ago is kept.
                var activities = await GetQueryable().Where(act => act.ObjectType == activityOption.ObjectType &&
                                                          act.Created.AddDays(activityOption.ExpirationInDays) <= DateTime.UtcNow).ToArrayAsync(CancellationToken);

                // The removals are saved inside this transactional unit of work and committed only
                // by CompleteAsync after SaveChangesAsync succeeds.
                using var uow = CreateTransactionUow();
                GetDbContext().RemoveRange(activities);
                await GetDbContext().SaveChangesAsync(CancellationToken);
                await uow.CompleteAsync(CancellationToken);
            }, _serviceUtilities.Logger, ex => ex is DbUpdateConcurrencyException || ShouldRetry(ex));
        }

        public async Task<object> GetResponseByIdAsync(Guid id)
        {
            var entity = await FindEntityByIdAsync(id, true);
            // Returns null when the activity is missing or not Success; otherwise Response is
            // parsed as a JSON list of AI test cases.
            if (entity != null && entity.ActivityStatus == ActivityStatus.Success)
            {
                var result = JsonConvert.DeserializeObject<List<AITestCaseDto>>(entity.Response);
                return result;
            }
            return null;
        }
    }
}
