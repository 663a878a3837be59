using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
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
}
