/*
 * Keeps robot log entries keyed to test case logs. Reads take one test case log id, creation takes
 * a Studio command in bulk, and deletion takes a set of log ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface IRobotLogsService
{
    Task<IEnumerable<RobotLogsDto>> GetRobotLogsByTestCaseLogIdAsync(Guid testCaseLogId);
    Task BulkCreateAsync(CreateRobotLogsFromStudio createRobotLogsFromStudio);
    Task BulkDeleteByTestCaseLogIdsAsync(IEnumerable<Guid> testCaseLogIds);
}
