/*
 * Manages the ordered steps of test cases. It creates them one at a time or in bulk, and it
 * deletes, moves, updates, patches and queries them, building on a generic entity base service
 * whose before/after hooks this class overrides. Creating, deleting or moving a single step loads
 * that test case's steps sorted by OrderNo, changes the list and renumbers it from 0, so a step's
 * OrderNo matches its index. Creation is capped by the project's MaxNumberOfTestSteps setting.
 * After a write it sends a modification-tracking message for the parent test case, publishes
 * events, and adds or removes a system "manual" label on the test case.
 */
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork]
public class TestStepService : BaseEntityWithIdService<TestManagementDbContext, TestStepEntity, TestStepDto>,
    ITestStepService, ITestStepSharedService
{
    /// <summary>
    /// Keys for context data written in a before-hook and read in the matching after-hook: the test
    /// case's project id on create, and the sibling step list on delete.
    /// </summary>
    private const string ProjectIdProperty = "projectId";
    private const string AllStepsProperty = "allSteps";
    private readonly ITestCaseService _testCaseService;
    private readonly IProjectSettingsService _projectSettingsService;
    private readonly IObjectLabelService _objectLabelService;

    public TestStepService(
        IDbContextProvider<TestManagementDbContext> dbContextProvider,
        ITestCaseService testCaseService,
        IProjectSettingsService projectSettingsService,
        IObjectLabelService objectLabelService,
        IServiceUtilities<TestStepService> serviceUtilities) : base(dbContextProvider, serviceUtilities)
    {
        _testCaseService = testCaseService ?? throw new ArgumentNullException(nameof(testCaseService));
        _projectSettingsService = projectSettingsService ?? throw new ArgumentNullException(nameof(projectSettingsService));
        _objectLabelService = objectLabelService ?? throw new ArgumentNullException(nameof(objectLabelService));
    }

    protected override string ErrorMessageNotFound => ErrorCodes.NotFound_TestStep;

    /// <summary>
    /// Checks the step limit and places the new entity among its siblings. For example, with steps
    /// at 0,1,2 and create.OrderNo = 1, the new step goes to index 1 and the old steps at 1 and 2
    /// become 2 and 3.
    /// </summary>
    protected override async Task OnBeforeCreate(TestStepEntity entity, ICommand command)
    {
        var create = command as CreateTestStep;

        // Counts steps that already exist, so the new one is not included. With a maximum of 50
        // and 50 existing steps, the check below rejects the create.
        var maxTestSteps = await GetQueryable().Where(s => s.TestCaseId == entity.TestCaseId)
            .CountAsync(CancellationToken);

        TestCaseDto testCase = await _testCaseService.GetByIdAsync(entity.TestCaseId);
        // OnAfterCreate reads this project id back, because the created event and the label need
        // it.
        SetContextData(ProjectIdProperty, testCase.ProjectId);
        ProjectSettingsDto? settingsForThisProject = await _projectSettingsService.GetForProjectIdAsync(testCase.ProjectId);
        if (settingsForThisProject == null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_ProjectSettings, new KeyValuePair<string, object>("id", entity.TestCaseId));
        }

        if (maxTestSteps >= settingsForThisProject.MaxNumberOfTestSteps)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationFailed,
                ErrorCodes.Validation_TestManagement_TestStep_MaxiumNumber_Reached,
                new KeyValuePair<string, object>("value", settingsForThisProject.MaxNumberOfTestSteps));
        }

        // In a project migration context the steps are not loaded or renumbered, so the entity
        // keeps the OrderNo it was given.
        if (_operationContextAccessor.OperationContext.IsProjectMigrationContext)
        {
            return;
        }

        // Renumbering changes OrderNo on the loaded sibling entities as well as on the new one.
        var allSteps = await GetAllTestStepsForTestCaseIdAsync(create!.TestCaseId);
        // A negative OrderNo appends the step at the end.
        if (create.OrderNo < 0)
        {
            allSteps.Add(entity);
        }
        else
        {
            // An OrderNo past the end is clamped to the list length, which also appends. With 3
            // steps and OrderNo 10, the step is inserted at index 3.
            allSteps.Insert(create.OrderNo > allSteps.Count ? allSteps.Count : create.OrderNo, entity);
        }
        ReOrderTestSteps(allSteps);
    }

    public async Task<TestStepDto?> CreateAsync(CreateTestStep create)
    {
        var entity = await CreateEntityAsync(create);
        return MapToDto(entity);
    }

    /// <summary>
    /// Uses the project id stored by OnBeforeCreate. It ensures the "manual" label, tracks the test
    /// case modification, and then publishes TestStepCreated with the new id.
    /// </summary>
    protected override async Task OnAfterCreate(TestStepEntity entity, ICommand command)
    {
        var projectId = GetContextDataOrDefault<Guid>(ProjectIdProperty);

        await SetSystemLabelAsync(entity, projectId, command.CorrelationId);
        await TrackTestCaseModification(entity.TestCaseId);
        await PublishFromAsync<TestStepCreated>(command, e =>
        {
            e.Id = entity.Id;
            e.ProjectId = projectId;
        });
    }

    /// <summary>
    /// Bulk create that does its own limit check, mapping and insert instead of going through the
    /// single-step create hooks. Requested steps are always appended after the existing ones, so
    /// their OrderNo values are not used. Example: with a maximum of 10, 7 existing steps and 5
    /// requested, 3 steps are saved and 2 are ignored.
    /// </summary>
    public async Task<BulkAddTestStepResponseDto> CreateAllAsync(Guid testCaseId, IEnumerable<CreateTestStep> stepsToCreate)
    {
        var currentStepCount = await GetQueryable().Where(s => s.TestCaseId == testCaseId)
            .CountAsync(CancellationToken);

        TestCaseDto testCase = await _testCaseService.GetByIdAsync(testCaseId);
        SetContextData(ProjectIdProperty, testCase.ProjectId);
        ProjectSettingsDto? settingsForThisProject = await _projectSettingsService.GetForProjectIdAsync(testCase.ProjectId);
        if (settingsForThisProject == null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_ProjectSettings, new KeyValuePair<string, object>("id", testCaseId));
        }

        // Once the test case is already full, nothing is saved and every requested step is
        // reported as ignored.
        if (currentStepCount >= settingsForThisProject.MaxNumberOfTestSteps)
        {
            return new BulkAddTestStepResponseDto()
            {
                SavedCount = 0,
                MaxNumberOfTestSteps = settingsForThisProject.MaxNumberOfTestSteps,
                IgnoredCount = stepsToCreate.Count()
            };
        }

        var addableStepCount = settingsForThisProject.MaxNumberOfTestSteps - currentStepCount;
        var stepsToAddInitialCount = stepsToCreate.Count();
        if (stepsToAddInitialCount > addableStepCount)
        {
            _logger.LogWarning($"Ignoring last {stepsToCreate.Count() - addableStepCount} steps");
            // Later calls to stepsToCreate.Count() count this truncated sequence, which gives the
            // saved and ignored figures in the response.
            stepsToCreate = stepsToCreate.Take(addableStepCount);
        }

        // Every command's TestCaseId is overwritten with the testCaseId argument before mapping,
        // so all new entities belong to one test case. ToList runs this mutation once for each
        // command.
        var commandAndEntityList = stepsToCreate.Select(command =>
        {
            command.TestCaseId = testCaseId;
            var entity = _mapper.Map(command, new TestStepEntity());
            entity.WithTenantId(_operationContextAccessor);
            entity.WithProjectId(_operationContextAccessor);
            return (command, entity);
        }).ToList();

        // One transaction covers the renumbering, the insert and the after-create work.
        using var uow = CreateTransactionUow();

        var allSteps = await GetAllTestStepsForTestCaseIdAsync(testCaseId);
        foreach (var pair in commandAndEntityList)
        {
            // New steps follow the existing ones in the order they were requested.
            allSteps.Add(pair.entity);
        }
        ReOrderTestSteps(allSteps);

        var dbContext = GetDbContext();

        try
        {
            _logger.LogDebug($"Creating entities {nameof(TestStepEntity)} from {commandAndEntityList}");
            dbContext.Set<TestStepEntity>().AddRange(commandAndEntityList.Select(elem => elem.entity));
            await dbContext.SaveChangesAsync(CancellationToken);
        }
        catch (Exception ex) when (ex.IsDuplicateKeyException())
        {
            throw new CustomDuplicateUniqueConstraintException(ErrorCodes.Generic_ResponseError_DuplicateUniqueConstraintException, ex);
        }

        // Events and the label are handled before the transaction completes.
        await OnAfterCreateAll(commandAndEntityList);
        await uow.CompleteAsync(CancellationToken);

        return new BulkAddTestStepResponseDto()
        {
            SavedCount = stepsToCreate.Count(),
            MaxNumberOfTestSteps = settingsForThisProject.MaxNumberOfTestSteps,
            IgnoredCount = stepsToAddInitialCount - stepsToCreate.Count()
        };
    }

    /// <summary>
    /// Because all pairs share one test case, the label and modification tracking happen once,
    /// based on the first pair, while one TestStepCreated event is published per step. The method
    /// expects at least one pair, since First() throws on an empty list.
    /// </summary>
    private async Task OnAfterCreateAll(
        IList<(CreateTestStep command, TestStepEntity entity)> commandAndEntityList)
    {
        var projectId = GetContextDataOrDefault<Guid>(ProjectIdProperty);

        var firstTestStepEntity = commandAndEntityList.First().entity;
        await SetSystemLabelAsync(firstTestStepEntity, projectId, commandAndEntityList.First().command.CorrelationId);
        await TrackTestCaseModification(firstTestStepEntity.TestCaseId);
        foreach (var pair in commandAndEntityList)
        {
            await PublishFromAsync<TestStepCreated>(pair.command, e =>
            {
                e.Id = pair.entity.Id;
                e.ProjectId = projectId;
            });
        }
    }

    /// <summary>
    /// The same list object is stored in context and then has the entity removed, so in
    /// OnAfterDelete it holds only the remaining steps. The rest are renumbered to close the gap:
    /// deleting step 1 of 0,1,2,3 leaves 0,1,2.
    /// </summary>
    protected override async Task OnBeforeDelete(TestStepEntity entity, ICommand command)
    {
        var allSteps = await GetAllTestStepsForTestCaseIdAsync(entity.TestCaseId);
        SetContextData(AllStepsProperty, allSteps);
        allSteps.Remove(entity);
        ReOrderTestSteps(allSteps);
    }

    public Task DeleteAsync(DeleteTestStep delete) => DeleteEntityAsync(delete, delete.Id);

    /// <summary>
    /// Removes every step of the test case inside a transaction, retrying the whole block when
    /// ShouldRetry allows it. Unlike the single delete, this path publishes no events, does not
    /// renumber and leaves the label alone.
    /// </summary>
    public async Task DeleteByTestCaseIdAsync(Guid testCaseId) =>
        await Retry.IfThrowsAsync(async () =>
        {
            using var uow = CreateTransactionUow();

            var entitiesToDelete = GetQueryable().Where(x => x.TestCaseId == testCaseId);
            GetEntitySet().RemoveRange(entitiesToDelete);

            await uow.CompleteAsync(CancellationToken);
        }, _serviceUtilities.Logger, ShouldRetry);

    /// <summary>
    /// Reads the step list left by OnBeforeDelete to report how many steps remain. When none
    /// remain, it deletes the "manual" label from the test case.
    /// </summary>
    protected override async Task OnAfterDelete(TestStepEntity entity, ICommand command)
    {
        await TrackTestCaseModification(entity.TestCaseId);
        var allSteps = GetContextDataOrDefault<IList<TestStepEntity>>(AllStepsProperty);
        var testStepDeleted = Map<TestStepsDeleted>(command, e =>
        {
            e.TestCaseId = entity.TestCaseId;
            e.CountRemainingTestSteps = allSteps!.Count;
        })!.UseEventContext(_operationContextAccessor);
        await PublishAsync(testStepDeleted);
        if (allSteps!.Count == 0)
        {
            var deleteObjectLabel = new DeleteObjectLabel()
            {
                CorrelationId = command.CorrelationId,
                ObjectId = entity.TestCaseId,
                Label = "manual"
            };
            await _objectLabelService.DeleteAsync(deleteObjectLabel);
        }
    }

    public async Task<TestStepDto?> GetByIdAsync(Guid id)
    {
        var mapper = _mapper;
        var testStepEntity = await GetTestStepEntityByIdAsync(id);
        
        return mapper.Map<TestStepDto>(testStepEntity);
    }

    /// <summary>
    /// No OrderBy is applied, so the steps are not guaranteed to come back in OrderNo order.
    /// </summary>
    public async Task<IEnumerable<TestStepDto?>> GetByTestCaseIdAsync(Guid testCaseId)
    {
        var mapper = _mapper;
        var testStepEntities = await GetQueryable()
            .Where(step => step.TestCaseId.Equals(testCaseId))
            .ToListAsync(CancellationToken);

        return mapper.Map<IEnumerable<TestStepDto>>(testStepEntities);
    }

    public async Task<bool> GetHasTestStepsByTestCaseAsync(Guid testCaseId)
    {
        return await GetQueryable().AnyAsync(step => step.TestCaseId.Equals(testCaseId), CancellationToken);
    }

    /// <summary>
    /// Limits steps to one project by joining the project's test cases to their steps. It then
    /// applies the optional sort expression and pages with Top and Skip.
    /// </summary>
    public async Task<PagingModel<TestStepDto>> GetFilteredAsync(TestStepsRequestModel requestModel)
    {
        var entities = GetQueryable<TestCaseEntity>()
            .Where(tc => tc.ProjectId == requestModel.ProjectId)
            .Join(GetQueryable<TestStepEntity>(),
                  testCase => testCase.Id,
                  testStep => testStep.TestCaseId,
                  (testCase, testStep) => testStep);

        if (!requestModel.OrderBy.IsNullOrWhiteSpace())
        {
            entities = entities.Sort(requestModel.OrderBy!);
        }

        return await PagingModel<TestStepDto>.PagingSkipTakeAsync(
            _mapper,
            entities,
            requestModel.Top,
            requestModel.Skip,
            CancellationToken);
    }

    /// <summary>
    /// Moves a step within its test case. Example: for steps A,B,C,D (0..3), moving D to 1 removes
    /// index 3, inserts D at 1 and renumbers, giving A,D,B,C.
    /// </summary>
    public async Task<TestStepDto?> MoveToPositionAsync(MoveTestStepToPosition moveToPosition)
    {
        using var uow = CreateTransactionUow();

        var entity = await GetTestStepEntityByIdAsync(moveToPosition.Id);
        var allSteps = await GetAllTestStepsForTestCaseIdAsync(entity.TestCaseId);
        // With only one step there is nothing to move. The method returns null without tracking a
        // modification.
        if (allSteps.Count == 1)
        {
            return null;
        }

        // The valid target range is 0 to Count-1. Anything else fails validation.
        if (moveToPosition.TargetPosition < 0 || moveToPosition.TargetPosition >= allSteps.Count)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationFailed,
                ErrorCodes.Validation_TestManagement_TestStep_InvalidTargetPosition,
                new KeyValuePair<string, object>("TargetPosition", moveToPosition.TargetPosition));
        }

        // Removing by OrderNo as an index relies on the numbering being contiguous from 0 in the
        // sorted list.
        allSteps.RemoveAt(entity.OrderNo);
        allSteps.Insert(moveToPosition.TargetPosition, entity);
        ReOrderTestSteps(allSteps);

        await TrackTestCaseModification(entity.TestCaseId);
        await uow.CompleteAsync(CancellationToken);

        return MapToDto(entity);
    }

    public async Task<TestStepDto?> UpdateAsync(UpdateTestStep update)
    {
        var updatedEntity = await UpdateEntityAsync(update, update.Id);
        return MapToDto(updatedEntity);
    }

    /// <summary>
    /// Updates do not renumber, because only creating, deleting and moving change positions.
    /// </summary>
    protected override async Task OnAfterUpdate(TestStepEntity entity, ICommand command)
    {
        await TrackTestCaseModification(entity.TestCaseId);
        await PublishFromAsync<TestStepUpdated>(command);
    }

    /// <summary>
    /// Converts the DTO patch document into a patch on the entity type before applying it.
    /// </summary>
    public async Task PatchAsync(Patch<TestStepDto> patch)
    {
        var patcher = _mapper.Map<JsonPatchDocument<TestStepEntity>>(patch.PatchDocument);
        await PatchEntityAsync(patch, patcher, patch.Id);
    }

    protected override async Task OnAfterPatch(TestStepEntity entity, ICommand command,
        JsonPatchDocument<TestStepEntity> patch)
    {
        await TrackTestCaseModification(entity.TestCaseId);
        // Unlike OnAfterUpdate, this event is built from the patched entity, and the command's
        // correlation id is copied onto it.
        await PublishFromAsync<TestStepUpdated>(entity, e => e.CorrelationId = command.CorrelationId);
    }

    private Task<TestStepEntity> GetTestStepEntityByIdAsync(Guid testStepId) =>
        FindEntityByIdAsync(testStepId);

    /// <summary>
    /// Sorting by OrderNo makes the list index line up with each step's position, which the
    /// renumbering and the moves depend on.
    /// </summary>
    private async Task<IList<TestStepEntity>> GetAllTestStepsForTestCaseIdAsync(Guid testCaseId)
    {
        return await GetQueryable().Where(elem => elem.TestCaseId == testCaseId).OrderBy(elem => elem.OrderNo)
            .ToListAsync(CancellationToken);
    }

    /// <summary>
    /// Assigns consecutive OrderNo values 0..n-1 in list order, whatever values the steps had
    /// before.
    /// </summary>
    private void ReOrderTestSteps(IList<TestStepEntity> list)
    {
        var ordering = 0;
        foreach (var step in list)
        {
            step.OrderNo = ordering++;
        }
    }

    /// <summary>
    /// Makes sure the test case carries a system "manual" label. A user label with that name is
    /// deleted first, a missing label is created, and an existing system label is left as it is.
    /// </summary>
    private async Task SetSystemLabelAsync(TestStepEntity testStep, Guid projectId, Guid correlationId)
    {
        var existingLabel = await _objectLabelService.GetLabelByObjectIdAndName(testStep.TestCaseId, projectId, "manual");

        // "Manually" label inconsistency:
        // this will happen if the user clears all test steps of a test case
        // delete the "manual" label, then creates a test step again, which generates
        // an inconsistency in the test case label (a "user" generated label with the same name
        // will remain unchanged, and the "manual" label will not be active, because a name conflict
        // is generated by the label already existing). So we make sure we remove any non-system generated
        // "manual" labels before creating the system generated one.

        if (existingLabel != null && !existingLabel.SystemLabel)
        {
            var deleteObjectLabel = new DeleteObjectLabel()
            {
                CorrelationId = correlationId,
                ObjectId = testStep.TestCaseId,
                Label = "manual"
            };
            await _objectLabelService.DeleteAsync(deleteObjectLabel);

            existingLabel = null;
        }

        if (existingLabel == null)
        {
            var label = new CreateObjectLabel
            {
                CorrelationId = correlationId,
                ObjectId = testStep.TestCaseId,
                ObjectType = ObjectType.TestCase,
                ProjectId = projectId,
                Label = "manual",
                SystemLabel = true
            };
            await _objectLabelService.CreateAsync(label);
        }
    }

    /// <summary>
    /// Sends a TrackModification message for the parent test case over the service bus, carrying
    /// the current command context.
    /// </summary>
    private async Task TrackTestCaseModification(Guid testcaseId)
    {
        var trackTestCaseModification = new TrackModification()
        {
            ObjectType = ObjectType.TestCase,
            ObjectId = testcaseId
        }.UseCommandContext(_operationContextAccessor);
        await _simpleServiceBus.Send<TrackModification>(trackTestCaseModification);
    }
}
