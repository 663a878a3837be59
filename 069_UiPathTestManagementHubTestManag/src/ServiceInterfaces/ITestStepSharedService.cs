using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

/// <summary>
/// Test step creation shared by other parts of the system.
/// </summary>
public interface ITestStepSharedService
{
    /// <summary>
    /// Creates test step with minimum required information
    /// </summary>
    /// <exception cref="UiPath.TestManagementHub.Common.Exceptions.NotFoundException"></exception>
    Task<TestStepDto> CreateAsync(CreateTestStep create);
}
