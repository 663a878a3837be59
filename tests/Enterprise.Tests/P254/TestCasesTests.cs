using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using Xunit;

namespace Enterprise.Tests.P254;

public class TestCasesTests
{
    [Fact]
    public async Task A_test_case_created_in_a_project_is_read_back()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");

        var created = await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" });
        var read = await host.Get<ITestCaseService>().GetByIdAsync(created.Id);

        Assert.Equal("Pay by card", read.Name);
        Assert.Equal(project, read.ProjectId);
    }
}
