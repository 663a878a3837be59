/*
 * Tells whether a test execution status is final.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

public static class TestExecutionStatusExtensions
{
    /// <summary>
    /// True only for Cancelled or Finished; any other status returns false.
    /// </summary>
    public static bool IsFinal(this TestExecutionStatus status) =>
        status == TestExecutionStatus.Cancelled || status == TestExecutionStatus.Finished;
}
