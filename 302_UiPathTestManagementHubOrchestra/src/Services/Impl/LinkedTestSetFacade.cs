/*
 * Keeps linked test sets, and the test-management test sets they point to, in step with test-set
 * events from the orchestrator. Each handler first finds the linked records by the event's test
 * set keys. A deletion empties each link's assigned test cases and then flags the link deleted. An
 * update fetches the current orchestrator test set, re-syncs assigned test cases, and sends mapped
 * update commands to both the link and the test-management test set. Every command carries the
 * current operation context.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using TmTestCaseDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestCaseDto;
using TmTestSetDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestSetDto;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using static UiPath.TestManagementHub.Orchestrator.Extensions.Extensions;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

public class LinkedTestSetFacade : ILinkedTestSetFacade
{
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IMapper _mapper;
    private readonly IOrchestratorRestService _orchestratorRestService;
    private readonly ILinkedTestSetService _linkedTestSetService;
    private readonly ITestCaseFacade _testCaseFacade;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly ITestSetService _testSetService;

    public LinkedTestSetFacade(
        ISimpleServiceBus simpleServiceBus,
        IMapper mapper,
        IOrchestratorRestService orchestratorRestService,
        ILinkedTestSetService linkedTestSetService,
        ITestCaseFacade testCaseFacade,
        IOperationContextAccessor operationContextAccessor,
        ITestSetService testSetService)
    {
        _simpleServiceBus = simpleServiceBus;
        _mapper = mapper;
        _orchestratorRestService = orchestratorRestService;
        _linkedTestSetService = linkedTestSetService;
        _testCaseFacade = testCaseFacade;
        _operationContextAccessor = operationContextAccessor;
        _testSetService = testSetService;
    }

    public async Task DeleteTestSet(TestSetDeleted testSetDeleted)
    {
        IEnumerable<LinkedTestSetDto> linkedTestSets = await _linkedTestSetService.GetByOrchestratorTestSetKeysAsync(testSetDeleted.TestSetKeys());

        foreach (LinkedTestSetDto linkedTestSet in linkedTestSets)
        {
            // The sync gets an empty sequence, so no automation ids are looked up. It runs before
            // the link is flagged deleted.
            await SynchronizeTestSetAssignedTestCasesAsync(linkedTestSet, Enumerable.Empty<TestCaseOrchestratorDto>());

            UpdateAsDeletedLinkedTestSet updateAsDeletedCmd = new UpdateAsDeletedLinkedTestSet
            {
                Id = linkedTestSet.Id,
                IsDeleted = true,
                DeletionTime = DateTime.UtcNow
            }.UseCommandContext(_operationContextAccessor);
            await _linkedTestSetService.UpdateAsDeletedAsync(updateAsDeletedCmd);
        }
    }

    public async Task UpdateTestSet(TestSetUpdated testSetUpdated)
    {
        IEnumerable<LinkedTestSetDto> linkedTestSets = await _linkedTestSetService.GetByOrchestratorTestSetKeysAsync(testSetUpdated.TestSetKeys());

        // Fetched once for the event and shared by every linked set in the loop. It may be null.
        var orchTestSet = await _orchestratorRestService.GetTestSetAsync(
            testSetUpdated.TestSetKeys(),
            testSetUpdated.FolderKeys(),
            true);

        foreach (LinkedTestSetDto linkedTestSet in linkedTestSets)
        {
            // The sync runs even when the orchestrator test set is null. A null TestCases sequence
            // becomes an empty id array, as on the delete path.
            await SynchronizeTestSetAssignedTestCasesAsync(linkedTestSet, orchTestSet?.TestCases);

            // Without orchestrator data there is nothing to map, so only the assignment sync
            // happens for this link.
            if (orchTestSet == null)
            {
                continue;
            }

            UpdateLinkedTestSet? updateCmd = _mapper.Map<UpdateLinkedTestSet?>(orchTestSet).UseCommandContext(_operationContextAccessor);
            // The mapper fills fields from the orchestrator test set, so the target id must be set
            // afterwards. Otherwise the command would not name this link.
            updateCmd.Id = linkedTestSet.Id;

            UpdateTestSet? updateTmTestSet = _mapper.Map<UpdateTestSet?>(orchTestSet).UseCommandContext(_operationContextAccessor);
            // Uses the link's test-management test set id, not the link id, because this command
            // goes to the test set service.
            updateTmTestSet.Id = linkedTestSet.TmTestSetId;
            updateTmTestSet.AllowExternalEntity = true;

            await _linkedTestSetService.UpdateAsync(updateCmd);
            await _testSetService.UpdateAsync(updateTmTestSet);
        }
    }

    public async Task SynchronizeTestSetAssignedTestCasesAsync(LinkedTestSetDto linkedTestSet, IEnumerable<TestCaseOrchestratorDto> testSetTestCases)
    {
        // A link whose test-management test set id still has its default value gets no sync and no
        // command.
        if (linkedTestSet.TmTestSetId == default)
        {
            return;
        }

        // Only enabled cases count. For example, three cases with one disabled give two definition
        // UniqueIds. A null sequence gives an empty array.
        Guid[] automationIds = testSetTestCases
            ?.Where(tc => tc.Enabled)
            ?.Select(tc => tc.Definition.UniqueId)
            ?.ToArray() ?? [];

        IEnumerable<TmTestCaseDto> testCases = await _testCaseFacade
            .GetByAutomationIdsAsync(linkedTestSet.TmProjectId, automationIds);

        // One command carries the complete list of resolved test case ids for the test set, sent
        // over the service bus rather than applied directly.
        await _simpleServiceBus.Send<UpdateAssignedTestCasesOnTestSet>(
            new UpdateAssignedTestCasesOnTestSet
            {
                TestSetId = linkedTestSet.TmTestSetId,
                TestCaseIds = testCases.Select(tc => tc.Id).ToArray(),
                AllowExternalEntity = true
            }
            .UseCommandContext(_operationContextAccessor));
    }
}
