/*
 * Declares the asynchronous write operations for test execution results in reporting; each call
 * returns a Task, and all but one take a reporting command.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Reporting.Services;

public interface IResultWriter
{
    Task CreateExecutionResultAsync(CreateExecutionResult createExecutionResult);

    Task CreateExecutionResultIfNotPresentAsync(CreateExecutionResult createExecutionResult);

    /// <summary>
    /// Takes a test-management event rather than a reporting command.
    /// </summary>
    Task SetReportingDate(TestExecutionReportingDateChanged message);
    Task DeleteExecutionResultAsync(DeleteExecutionResult deleteExecutionResult);

    Task UpdateExecutionResultAsync(UpdateExecutionResult updateExecutionResult);
}
