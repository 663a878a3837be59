/*
 * Combines test case log reads with ordering. It returns a log with optional assertions and its
 * robot log as a file or as attachment info with expiry. It also reads and sets the order of logs
 * within one test execution.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces
{
    public interface ITestCaseLogFacade
    {
        Task<TestCaseLogWithAssertionsDto> GetTestCaseLogByIdWithAssertionsAsync(Guid id, bool includeAssertions);
        Task<CustomFileDto> GetRobotLogFileByTestCaseLogIdAsync(Guid testCaseLogId);
        Task<AttachmentWithExpirationInfoDto> GetRobotLogsInfoByTestCaseLogIdAsync(Guid testCaseLogId);
        /// <summary>
        /// Takes the wanted order as a list of log ids, whereas ITestCaseLogService takes an
        /// id-to-position map.
        /// </summary>
        Task UpdateExecutionOrderAsync(Guid testExecutionId, List<Guid> testCaseLogIds);
        Task<IEnumerable<TestCaseLogForOrderingDto>> GetTestCaseLogsForOrderingAsync(Guid testExecutionId);
    }
}
