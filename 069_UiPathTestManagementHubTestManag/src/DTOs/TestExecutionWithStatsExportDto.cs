/*
 * Export shape of a test execution that adds passed, failed, none and total counts.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class TestExecutionWithStatsExportDto : TestExecutionDto
{
    public int Passed { get; set; }
    public int Failed { get; set; }
    public int Total { get; set; }
    public int None { get; set; }
}
