using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Extensions;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using Xunit;
using TmStatus = UiPath.TestManagementHub.TestManagement.Abstractions.Enums.TestExecutionStatus;

namespace Enterprise.Tests.P284;

public class OrchestratorAbstractionsTests
{
    [Theory]
    [InlineData(TestExecutionStatus.Pending, TmStatus.Pending, Result.None, false)]
    [InlineData(TestExecutionStatus.Running, TmStatus.Running, Result.None, false)]
    [InlineData(TestExecutionStatus.Cancelling, TmStatus.Cancelling, Result.None, false)]
    [InlineData(TestExecutionStatus.Cancelled, TmStatus.Cancelled, Result.None, true)]
    [InlineData(TestExecutionStatus.Passed, TmStatus.Finished, Result.Passed, true)]
    [InlineData(TestExecutionStatus.Failed, TmStatus.Finished, Result.Failed, true)]
    public void StatusMapsOntoTheTestManagementStatusResultAndFinality(TestExecutionStatus status, TmStatus expectedStatus, Result expectedResult, bool final)
    {
        Assert.Equal(expectedStatus, status.ToTestExecutionStatus());
        Assert.Equal(expectedResult, status.ToResult());
        Assert.Equal(final, status.IsFinal());
    }

    [Fact]
    public void TestCaseExecutionEventTextLeavesOutMachineAndRobotNames()
    {
        var finished = new TestCaseExecutionFinished { TestCaseExecutionId = 42, HostMachineName = "HOST-1", RobotName = "robot-1", TestCaseName = "Login", Status = TestExecutionStatus.Passed };

        var json = JObject.Parse(finished.ToString());

        Assert.Equal(42, (long)json["TestCaseExecutionId"]);
        Assert.Equal("Login", (string)json["TestCaseName"]);
        Assert.Null(json["HostMachineName"]);
        Assert.Null(json["RobotName"]);
        Assert.DoesNotContain("HOST-1", finished.ToString());
    }

    [Fact]
    public void FeatureFlagIsOnOnlyForAListedKeyWithATrueValue()
    {
        var flags = new FeatureFlagsDto { Keys = new List<string> { "A", "B", "C" }, Values = new List<string> { "true", "False", "yes" } };

        Assert.True(flags.IsFeatureEnabled("A"));
        Assert.False(flags.IsFeatureEnabled("B"));
        Assert.False(flags.IsFeatureEnabled("C"));
        Assert.False(flags.IsFeatureEnabled("D"));
    }

    [Fact]
    public void AdminRoleMatchesExactly()
    {
        Assert.True(new OrchestratorUserDto { RolesList = new[] { "User", "Administrator" } }.IsAdmin());
        Assert.False(new OrchestratorUserDto { RolesList = new[] { "administrator" } }.IsAdmin());
    }

    [Fact]
    public void LocalTestSetExecutionChangesWhenTheServerNowHasATestSetKey()
    {
        var local = new TestSetExecutionDto { TestSetExecutionId = 7, Name = "Run", Status = TestExecutionStatus.Running };
        var server = new OrchestratorTestSetExecutionDto { Id = 7, Name = "Run", Status = TestExecutionStatus.Running };

        Assert.False(local.HasChanged(server));
        server.TestSet = new OrchestratorTestSetDto { Key = Guid.NewGuid() };
        Assert.True(local.HasChanged(server));
        local.TestSetKey = server.TestSet.Key;
        Assert.False(local.HasChanged(server));
        server.Status = TestExecutionStatus.Passed;
        Assert.True(local.HasChanged(server));
    }

    [Fact]
    public void LocalTestCaseExecutionIgnoresUntrackedFields()
    {
        var local = new TestCaseExecutionDto { VersionNumber = "1.0", Info = "ok", Status = TestExecutionStatus.Running, DataVariationIdentifier = "a" };
        var server = new OrchestratorTestCaseExecutionDto { VersionNumber = "1.0", Info = "ok", Status = TestExecutionStatus.Running, DataVariationIdentifier = "b", JobKey = Guid.NewGuid() };

        Assert.False(local.HasChanged(server));
        server.Info = "changed";
        Assert.True(local.HasChanged(server));
    }

    [Fact]
    public void FolderKeysEqualOnlyWithTheSameIdAndKey()
    {
        var key = Guid.NewGuid();

        Assert.Equal(new FolderKeysDto(1, key), new FolderKeysDto(1, key));
        Assert.Equal(new FolderKeysDto(1, key).GetHashCode(), new FolderKeysDto(1, key).GetHashCode());
        Assert.NotEqual(new FolderKeysDto(1, key), new FolderKeysDto(1));
        Assert.NotEqual(new FolderKeysDto(1), new FolderKeysDto(2));
    }
}
