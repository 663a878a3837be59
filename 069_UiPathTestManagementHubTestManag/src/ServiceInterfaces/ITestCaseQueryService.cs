/*
 * Looks up test cases through their automations. It finds a test case by automation id and maps
 * ids in both directions. It also fetches sets by automation ids, with or without a project, and
 * test cases with automations for given ids in a project.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface ITestCaseQueryService
{
    Task<TestCaseDto> GetByAutomationIdAsync(Guid automationId, bool throwNotFound = true);
    /// <summary>
    /// Returns a nullable Guid, while the reverse lookup GetIdByAutomationIdAsync returns a plain
    /// Guid.
    /// </summary>
    Task<Guid?> GetAutomationIdByIdAsync(Guid id);
    Task<Guid> GetIdByAutomationIdAsync(Guid automationId);
    Task<IEnumerable<TestCaseDto>> GetByAutomationIdsAsync(Guid projectId, IList<Guid> automationIds);
    Task<IEnumerable<TestCaseDto>> GetByAutomationIdsAsync(IList<Guid> automationIds);
    Task<IEnumerable<TestCaseDto>> GetTestCasesWithAutomationsAsync(Guid projectId, IList<Guid> testCaseIds);
}
