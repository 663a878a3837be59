/*
 * Names a test case log and a variation to run again, along with their order.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class ReExecution
{
    public Guid TestCaseLogId { get; set; }
    public string VariationId { get; set; }
    /// <summary>
    /// This is an explicit zero, the same as the int default.
    /// </summary>
    public int ExecutionOrder { get; set; } = 0;
}
