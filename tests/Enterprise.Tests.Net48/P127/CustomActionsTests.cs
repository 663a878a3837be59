using Microsoft.Deployment.WindowsInstaller;
using UiPath.BrowserInvocation.CAs;
using UiPath.BrowserInvocation.Shared;
using Xunit;

namespace Enterprise.Tests.P127
{
    public class CustomActionsTests
    {
        [Fact]
        public void Task_removal_reports_failure_to_the_installer_when_no_task_service_can_be_reached()
        {
            // No Windows task service here: the action must answer Failure rather than throw.
            Assert.Equal(ActionResult.Failure, CustomActions.DeleteRobotAPITask(null));
            // The task is created under the resource name and removed by a literal: the two must agree.
            Assert.Equal("UiPath Robot", Resources.UiPathRobotScheduledTaskName);
        }
    }
}
