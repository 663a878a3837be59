/*
 * Read-only contract for looking up a single test execution by Guid.
 */
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
public interface ITestExecutionQueryService
{
    Task<TestExecutionDto> GetByIdAsync(Guid id);
}
