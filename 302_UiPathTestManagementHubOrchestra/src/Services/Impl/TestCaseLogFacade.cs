/*
 * Passes test-case log reads and a bulk soft delete through to a test-case log service reached
 * through a proxy. Two of the three calls add a fixed true argument.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl
{
    public class TestCaseLogFacade : ITestCaseLogFacade
    {
        private readonly IServiceProxy<ITestCaseLogService> _testCaseLogService;

        public TestCaseLogFacade(
            IServiceProxy<ITestCaseLogService> testCaseLogService)
        {
            _testCaseLogService = testCaseLogService;
        }

        /// <summary>
        /// The fourth argument to the service is fixed to true, so callers of this facade cannot
        /// choose that flag.
        /// </summary>
        public async Task<TestManagement.Abstractions.DTOs.TestCaseLogDto> GetTestCaseLogByAllIds(Guid testCaseId, Guid testExecutionId, string variationId)
        => await _testCaseLogService.Service.GetTestCaseLogByAllIds(testCaseId, testExecutionId, variationId, true);

        /// <summary>
        /// Returns the service's logs for one test execution, limited to the given automation ids.
        /// </summary>
        public async Task<IEnumerable<TestManagement.Abstractions.DTOs.TestCaseLogDto>> GetTestCaseLogsByIds(Guid testExecutionId, IEnumerable<Guid> automationIds)
        {
            return await _testCaseLogService.Service.GetAllByExecutionIdForAutomationsAsync(testExecutionId, automationIds);
        }
        /// <summary>
        /// As with the single-log lookup, the service's second argument is fixed to true here.
        /// </summary>
        public async Task BulkSoftDeleteAsync(IEnumerable<Guid> testCaseLogIds)
        => await _testCaseLogService.Service.BulkSoftDeleteAsync(testCaseLogIds, true);
    }
}
