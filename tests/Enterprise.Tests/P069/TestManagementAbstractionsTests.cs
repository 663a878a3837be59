using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using Xunit;

namespace Enterprise.Tests.P069;

public class TestManagementAbstractionsTests
{
    [Fact]
    public void Only_cancelled_or_finished_executions_and_ended_moves_are_final()
    {
        Assert.False(TestExecutionStatus.Cancelling.IsFinal());
        Assert.True(TestExecutionStatus.Cancelled.IsFinal());
        Assert.True(TestExecutionStatus.Finished.IsFinal());
        Assert.False(TenantMoveState.Running.IsEndState());
        Assert.True(TenantMoveState.Failed.IsEndState());
    }

    [Fact]
    public void Maintenance_commands_carry_the_state_that_starts_or_ends_maintenance()
    {
        Assert.True(new MaintenanceDrain().State.IsInMaintenanceMode());
        Assert.Equal(MaintenanceState.Suspended, new MaintenanceSuspend().State);
        Assert.False(new MaintenanceEnd().State.IsInMaintenanceMode());
    }

    [Fact]
    public void Studio_log_is_always_uac_whatever_the_payload_says()
    {
        var log = JsonConvert.DeserializeObject<CreateTestCaseLogFromStudio>(@"{""ExecutionType"":""Manual"",""AutomationTestCaseName"":""Login""}");

        Assert.Equal(ExecutionType.Uac, log.ExecutionType);
        Assert.Equal("Login", log.AutomationTestCaseName);
    }
}
