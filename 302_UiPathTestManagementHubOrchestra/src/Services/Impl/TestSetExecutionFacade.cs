/*
 * Reconciles incoming Orchestrator test set execution DTOs with stored ones, looking each up by
 * its batch execution key. AutoMapper turns incoming data into create or update commands for the
 * test set execution service, and maps the service's results back with the caller's folder
 * attached. When creating a missing record or updating a status hits a duplicate-key or
 * concurrency exception, the code reads the record again or retries instead of failing.
 */
using AutoMapper;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.Common.Database;
using Microsoft.EntityFrameworkCore;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

public class TestSetExecutionFacade : ITestSetExecutionFacade
{
    private readonly ITestSetExecutionService _testSetExecutionService;
    private readonly IMapper _mapper;

    public TestSetExecutionFacade(ITestSetExecutionService testSetExecutionService, IMapper mapper)
    {
        _testSetExecutionService = testSetExecutionService;
        _mapper = mapper;
    }

    /// <summary>
    /// The result's flag is true for a fresh insert, or on update is whatever status-change flag
    /// the service reports. An unchanged record comes back with the flag false and the stored
    /// record in both later slots.
    /// </summary>
    public async Task<TestSetExecutionFacadeResult> CreateOrUpdateTestSetExecutionAsync(OrchestratorTestSetExecutionDto orchestratorTestSetExecution, FolderDto folder, bool reExecution = false)
    {
        var testSetExecutionFromDb = await _testSetExecutionService.GetByBatchExecutionKeyAsync(orchestratorTestSetExecution.BatchExecutionKey);
        // No stored execution exists for this batch key yet, so one is inserted under the given
        // folder's Id.
        if (testSetExecutionFromDb == null)
        {
            var createTestSetExecution = _mapper.Map<CreateTestSetExecution>(orchestratorTestSetExecution);
            createTestSetExecution.FolderId = folder.Id;
            var newSetSetExecution = await _testSetExecutionService.CreateTestSetExecutionAsync(createTestSetExecution);
            var newExecutionWithFolder = _mapper.Map<TestSetExecutionWithFolderDto>(newSetSetExecution);
            newExecutionWithFolder.Folder = folder;
            return new TestSetExecutionFacadeResult(true, newExecutionWithFolder, null);
        }

        var hasChanged = testSetExecutionFromDb.HasChanged(orchestratorTestSetExecution);
        if (hasChanged)
        {
            // For a re-execution, or any run number above 1 (for example RunId 2), the start and
            // end times on the caller's DTO are cleared. The mapped update command then carries
            // null times instead of the payload's times.
            if (reExecution || orchestratorTestSetExecution.RunId > 1)
            {
                orchestratorTestSetExecution.StartTime = null;
                orchestratorTestSetExecution.EndTime = null;
            }

            var updateTestSetExecution = _mapper.Map<UpdateTestSetExecution>(orchestratorTestSetExecution);
            // Id and SynchronizationComplete are taken from the stored record, so the mapper's
            // output cannot point the update at another row or alter the stored sync flag.
            updateTestSetExecution.Id = testSetExecutionFromDb.Id;
            updateTestSetExecution.SynchronizationComplete = testSetExecutionFromDb.SynchronizationComplete;
            var (statusChange, updatedTestSetExecution) = await _testSetExecutionService.TryUpdateTestSetExecutionAsync(updateTestSetExecution);
            var updatedTestSetExecutionWithFolder = _mapper.Map<TestSetExecutionWithFolderDto>(updatedTestSetExecution);
            updatedTestSetExecutionWithFolder.Folder = folder;
            return new TestSetExecutionFacadeResult(statusChange, updatedTestSetExecutionWithFolder, testSetExecutionFromDb);
        }
        // Nothing changed, so no write is made.
        return new TestSetExecutionFacadeResult(false, testSetExecutionFromDb, testSetExecutionFromDb);
    }

    public async Task<TestSetExecutionDto> CreateTestSetExecutionIfNotExistsAsync(CreateTestSetExecution createTestSetExecution)
    {
        var testSetExecutionFromDb = await _testSetExecutionService.GetByBatchExecutionKeyAsync(createTestSetExecution.BatchExecutionKey);
        if (testSetExecutionFromDb != null)
        {
            return testSetExecutionFromDb;
        }

        try
        {
            return await _testSetExecutionService.CreateTestSetExecutionAsync(createTestSetExecution);
        }
        catch (Exception ex) when (ex.IsDuplicateKeyException())
        {
            return await _testSetExecutionService.GetByBatchExecutionKeyAsync(createTestSetExecution.BatchExecutionKey);
        }
    }

    public async Task<(bool success, TestSetExecutionDto testSetExecution)> UpdateTestSetExecutionStatusAsync(UpdateTestSetExecutionStatus updateTestSetExecutionStatus)
    {
        try
        {
            return await _testSetExecutionService.TryUpdateTestSetExecutionStatusAsync(updateTestSetExecutionStatus);
        }
        catch (Exception ex) when (ex.IsDuplicateKeyException() || ex is DbUpdateConcurrencyException)
        {
            return await UpdateTestSetExecutionStatusAsync(updateTestSetExecutionStatus);
        }
    }
}
