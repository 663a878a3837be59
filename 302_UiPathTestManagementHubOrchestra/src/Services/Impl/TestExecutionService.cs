/*
 * Keeps Orchestrator-side test execution records that tie a Test Manager execution id to an
 * Orchestrator test set execution and batch key, and forwards changes to Test Manager as commands
 * on the service bus. Creation runs through the base service, whose hooks pick the entity id and,
 * when the caller gave no Test Manager id, send an import command so Test Manager creates its own
 * execution. The update methods load records by test set execution and send import update commands
 * inside a transactional unit of work. The run id decides which finish command is sent and whether
 * the synchronized event is published, with run 1 treated as the first run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.SimpleServiceBus;
using CreateTestExecution = UiPath.TestManagementHub.Orchestrator.Abstractions.Commands.CreateTestExecution;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

[UnitOfWork(true, null)]
public class TestExecutionService : BaseEntityWithIdService<OrchestratorDbContext, TestExecutionEntity, TestExecutionDto>, ITestExecutionService
{
    public TestExecutionService(IDbContextProvider<OrchestratorDbContext> dbContextProvider, IServiceUtilities<TestExecutionService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    /// <summary>
    /// Read from the shared service utilities on every access rather than cached in a field.
    /// </summary>
    private ISimpleServiceBus _simpleServiceBus => _serviceUtilities.ServiceBus;

    public async Task<bool> HasTestExecutionAsync(Guid testSetExecutionId, Guid projectId)
    {
        // True when any record matches both the test set execution and the project.
        var id = await GetIdByTestSetExecutionIdAndProjectId(testSetExecutionId, projectId);
        return id != null;
    }

    public async Task<Guid> CreateTestExecutionAsync(CreateTestExecution command)
    {
        var entity = await CreateEntityAsync(command);

        return entity.Id;
    }

    protected override async Task OnBeforeCreate(TestExecutionEntity entity, ICommand command)
    {
        var createTestExecution = ((CreateTestExecution) command);
        // A supplied Test Manager id becomes this record's id, so both sides share one key;
        // without one, Guid.Empty is left for the base create step.
        entity.Id = createTestExecution.TmExecutionId ?? Guid.Empty;
        await base.OnBeforeCreate(entity, command);
    }

    protected override async Task OnAfterCreate(TestExecutionEntity entity, ICommand command)
    {
        var createCommand = ((CreateTestExecution)command);
        // Only executions that arrived without a Test Manager id cause a create-from-import
        // command to be sent to Test Manager.
        if (createCommand.TmExecutionId is null)
        {
            var createTestExecution = this.Map<CreateTestExecutionFromImport>(entity).UseCommandContext(_operationContextAccessor);
            // The UTC timestamp is cut to the minute, so two executions of the same test set
            // created within one minute get the same name.
            createTestExecution.Name = $"{createCommand.TestSetName} - {DateTime.UtcNow:yyyyMMdd.HHmm}";
            createTestExecution.Source = Source.Orchestrator;
            // Runs after Name and Source are set, so any member the mapper copies from the command
            // replaces those values.
            _mapper.Map(command, createTestExecution);
            await _simpleServiceBus.Send(createTestExecution);
        }
    }

    protected override Task OnBeforeUpdate(TestExecutionEntity entity, ICommand command)
    {
        // Writing the caller's version into the tracked original values makes an update compare
        // against that version instead of the freshly loaded one, if Version is configured as a
        // concurrency token.
        if (command is VersionedEntityCommand vec && vec.Version != null)
        {
            // We do this check to keep the support for update commands which don't provide a version
            GetDbContext().Entry(entity).OriginalValues[nameof(TestExecutionEntity.Version)] = vec.Version;
        }

        return base.OnBeforeUpdate(entity, command);
    }

    public async Task<Guid?> GetIdByTestSetExecutionIdAndProjectId(Guid testSetExecutionId, Guid projectId)
    {
        // The cast to Guid? makes a missing row come back as null instead of Guid.Empty.
        return await GetQueryable()
            .Where(te => te.TestSetExecutionId == testSetExecutionId && te.ProjectId == projectId)
            .Select(te => (Guid?) te.Id)
            .FirstOrDefaultAsync(CancellationToken);
    }

    public async Task<IEnumerable<TestExecutionDto>> GetByBatchExecutionKeyAsync(Guid batchExecutionKey)
    {
        // Only Id and ProjectId are filled in; every other DTO member keeps its default.
        var testExecutions = GetQueryable()
            .Where(te => te.BatchExecutionKey == batchExecutionKey)
            .Select(te => new TestExecutionDto()
                {
                    Id = te.Id,
                    ProjectId = te.ProjectId
                }
            );

        return await testExecutions.ToListAsync(CancellationToken);
    }

    public async Task<Guid?> GetIdAndUpdateAsync(Guid projectId, Guid batchExecutionKey, Guid testSetExecutionId)
    {
        // With no ordering, which record is returned when several share the project and batch key
        // is not fixed.
        var entity = await GetQueryable().FirstOrDefaultAsync(te => te.ProjectId == projectId && te.BatchExecutionKey == batchExecutionKey, CancellationToken);

        // No record gives null; a record already linked to this test set execution returns its id
        // with no write.
        if (entity is null || entity.TestSetExecutionId == testSetExecutionId)
        {
            return entity?.Id;
        }

        // The loaded version is passed along, so the update is checked against the row as it was
        // just read.
        var updatedEntity = await UpdateEntityAsync(new UpdateTestExecution(entity.Id, testSetExecutionId, entity.Version), entity.Id, true);
        return updatedEntity.Id;

    }

    public Task<Guid?> GetTestSetExecutionIdByIdAsync(Guid id)
    {
        // Null is returned both when no record has this id and when its TestSetExecutionId is
        // null.
        return GetQueryable()
            .Where(te => te.Id == id)
            .Select(te => te.TestSetExecutionId)
            .FirstOrDefaultAsync(CancellationToken);
    }

    public async Task<Guid> UpdateTestExecutionAsync(TestSetExecutionDto testSetExecution, Guid projectId)
    {
        using var uow = CreateTransactionUow();
        // SingleOrDefault throws if more than one record matches; zero matches raise the not-found
        // error carrying both ids.
        var entity = await GetQueryable().SingleOrDefaultAsync(te => te.TestSetExecutionId == testSetExecution.Id && te.ProjectId == projectId, CancellationToken)
         ?? throw new CustomNotFoundException(ErrorCodes.NotFound_TestExecution_Orchestrator, new Dictionary<string, object>
         {
                        { "testSetExecution", testSetExecution.Id },
                        { "projectId", projectId }
         });
        // The command starts from the stored entity and is then overlaid with the incoming test
        // set execution data; if Send throws, the unit of work is never completed.
        var updateTestExecution = _mapper.Map<UpdateTestExecutionFromImport>(entity).UseCommandContext(_operationContextAccessor);
        _mapper.Map(testSetExecution, updateTestExecution);
        await _simpleServiceBus.Send(updateTestExecution);
        await uow.CompleteAsync(CancellationToken);

        return entity.Id;
    }

    public async Task<IEnumerable<TestExecutionDto>> UpdateTestExecutionsAsync(TestSetExecutionDto testSetExecution)
    {
        using var uow = CreateTransactionUow();
        // Every project's records for this test set execution are updated, not just one project's.
        var entities = await GetQueryable().Where(te => te.TestSetExecutionId == testSetExecution.Id).ToListAsync(CancellationToken);
        var validEntities = new List<TestExecutionEntity>();

        foreach (var entity in entities)
        {
            try
            {
                // Each entity gets its own command; a not-found failure skips only that entity,
                // while any other exception stops the loop before the unit of work completes.
                var updateTestExecution = _mapper.Map<UpdateTestExecutionFromImport>(entity).UseCommandContext(_operationContextAccessor);
                _mapper.Map(testSetExecution, updateTestExecution);
                await _simpleServiceBus.Send(updateTestExecution);
                validEntities.Add(entity);
            }
            catch (CustomNotFoundException)
            {
                _logger.LogInformation("Failed to update TestExecution for Id: {TestExecutionId}, it might have been deleted.", entity.Id);
            }
        }

        await uow.CompleteAsync(CancellationToken);
        // Only entities whose command was sent are returned, so deleted executions drop out of the
        // result.
        return _mapper.Map<IEnumerable<TestExecutionDto>>(validEntities);
    }

    public async Task<IEnumerable<TestExecutionDto>> GetAllByTestSetExecutionIdAsync(Guid testSetExecutionId)
    {
        var entities = await GetQueryable()
            .Where(x => x.TestSetExecutionId == testSetExecutionId)
            .ToListAsync(CancellationToken);

        return _mapper.Map<IEnumerable<TestExecutionDto>>(entities);
    }

    public async Task SendFinishCommand(Guid testExecutionId, int runId)
    {
        // Exactly 1 means a first run and allows an external entity; every other value, including
        // 0 or negatives, is sent as a re-execution finish.
        if (runId == 1)
        {
            var finishTestExecution = new FinishTestExecution()
            {
                Id = testExecutionId,
                AllowExternalEntity = true
            }.UseCommandContext(_operationContextAccessor);
            await _simpleServiceBus.Send(finishTestExecution);
        }
        else
        {
            var finishTestReExecution = new FinishTestReExecution()
            {
                Id = testExecutionId
            }.UseCommandContext(_operationContextAccessor);
            await _simpleServiceBus.Send(finishTestReExecution);
        }
    }

    public async Task PublishOrchestratorSynchronizedEvent(Guid testExecutionId, Guid projectId, int runId = 1)
    {
        // Only runs above 1 are skipped, so 0 and negative run ids still publish the event.
        if (runId > 1)
        {
            return;
        }

        var finishedEvent = new OrchestratorTestExecutionSynchronized()
        {
            TestExecutionId = testExecutionId,
            ProjectId = projectId
        }.UseEventContext(_operationContextAccessor);

        await _simpleServiceBus.Publish(finishedEvent);
    }
}
