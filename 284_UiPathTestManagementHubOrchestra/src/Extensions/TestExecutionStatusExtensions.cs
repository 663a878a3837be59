using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Extensions
{
    public static class TestExecutionStatusExtensions
    {
        /// <summary>
        /// Only Failed, Passed and Cancelled count as final; Cancelling is still in progress.
        /// </summary>
        public static bool IsFinal(this TestExecutionStatus status)
            => status is TestExecutionStatus.Failed
                       or TestExecutionStatus.Passed
                       or TestExecutionStatus.Cancelled;

        /// <summary>
        /// Maps to the test-management status. Pending stays Pending, and every value not listed,
        /// including Passed and Failed, falls through to Finished.
        /// </summary>
        public static TestManagementHub.TestManagement.Abstractions.Enums.TestExecutionStatus ToTestExecutionStatus(this TestExecutionStatus status)
            => status switch
            {
                TestExecutionStatus.Pending => TestManagementHub.TestManagement.Abstractions.Enums.TestExecutionStatus.Pending,
                TestExecutionStatus.Running => TestManagementHub.TestManagement.Abstractions.Enums.TestExecutionStatus.Running,
                TestExecutionStatus.Cancelling => TestManagementHub.TestManagement.Abstractions.Enums.TestExecutionStatus.Cancelling,
                TestExecutionStatus.Cancelled => TestManagementHub.TestManagement.Abstractions.Enums.TestExecutionStatus.Cancelled,
                _ => TestManagementHub.TestManagement.Abstractions.Enums.TestExecutionStatus.Finished
            };

        /// <summary>
        /// Only Passed and Failed carry a verdict; every other status, including Cancelled, yields
        /// None.
        /// </summary>
        public static Result ToResult(this TestExecutionStatus source)
            => source switch
            {
                TestExecutionStatus.Passed => Result.Passed,
                TestExecutionStatus.Failed => Result.Failed,
                _ => Result.None
            };
    }
}
