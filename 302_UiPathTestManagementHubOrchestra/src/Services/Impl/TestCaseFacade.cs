/*
 * Serves test-case lookups and automation-name updates for the orchestrator side. Reads go to a
 * test-case query service reached through a proxy, and their results come back as returned.
 * Updates become UpdateTestCaseAutomationNames commands sent on the service bus, with no result
 * awaited beyond the send. The class keeps no state beyond its two injected dependencies.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Mapping;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.SimpleServiceBus;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl
{
    public class TestCaseFacade : ITestCaseFacade
    {
        private readonly IServiceUtilities<TestCaseFacade> _serviceUtilities;
        private readonly IServiceProxy<ITestCaseQueryService> _testCaseQueryService;

        public TestCaseFacade(
            IServiceUtilities<TestCaseFacade> serviceUtilities,
            IServiceProxy<ITestCaseQueryService> testCaseQueryService)
        {
            _serviceUtilities = serviceUtilities;
            _testCaseQueryService = testCaseQueryService;
        }

        /// <summary>
        /// throwNotFound defaults to true and is passed straight through, so a caller that can
        /// handle a missing test case must pass false.
        /// </summary>
        public async Task<TestManagement.Abstractions.DTOs.TestCaseDto> GetByAutomationIdAsync(Guid automationId, bool throwNotFound = true)
            => await _testCaseQueryService.Service.GetByAutomationIdAsync(automationId, throwNotFound);

        public Task<IEnumerable<TestManagement.Abstractions.DTOs.TestCaseDto>> GetByAutomationIdsAsync(Guid projectId, IList<Guid> automationIds)
            => _testCaseQueryService.Service.GetByAutomationIdsAsync(projectId, automationIds);

        public Task<Guid?> GetAutomationIdByIdAsync(Guid id) => _testCaseQueryService.Service.GetAutomationIdByIdAsync(id);

        public Task<IEnumerable<TestManagement.Abstractions.DTOs.TestCaseDto>> GetTestCasesWithAutomationsAsync(Guid projectId, IList<Guid> testCaseIds) => _testCaseQueryService.Service.GetTestCasesWithAutomationsAsync(projectId, testCaseIds);

        /// <summary>
        /// Two service calls run in sequence: the automation's unique id from the execution's
        /// test-case definition is first resolved to a test-case id, and then the command is built
        /// and sent.
        /// </summary>
        public async Task UpdateTestCaseAutomationAsync(OrchestratorTestCaseExecutionDto testCaseExecution)
        {
            var automationId = testCaseExecution.TestCase.Definition.UniqueId;
            var testCaseId = await _testCaseQueryService.Service.GetIdByAutomationIdAsync(automationId);
            // The mapper fills the command from the execution. The test-case id and a new
            // correlation id are then set on it, so whatever the mapping gave those two properties
            // is replaced.
            var command = _serviceUtilities.Mapper.Map<UpdateTestCaseAutomationNames>(testCaseExecution);
            command.TestCaseId = testCaseId;
            command.CorrelationId = Guid.NewGuid();
            await _serviceUtilities.ServiceBus.Send(command);
        }

        /// <summary>
        /// Builds the command from the given values instead of mapping it. It attaches the current
        /// operation context through UseCommandContext rather than setting a fresh correlation id
        /// the way the other overload does.
        /// </summary>
        public async Task UpdateTestCaseAutomationAsync(Guid testCaseId, string automationTestCaseName, string automationProjectName)
        {
            var command = new UpdateTestCaseAutomationNames
            {
                TestCaseId = testCaseId,
                AutomationTestCaseName = automationTestCaseName,
                AutomationProjectName = automationProjectName,
            }.UseCommandContext(_serviceUtilities.OperationContextAccessor);

            await _serviceUtilities.ServiceBus.Send(command);
        }
    }
}
