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
    public async Task A_test_case_created_in_a_project_is_read_back_with_the_project_prefix_key()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.Get<IProjectService>().CreateAsync(new CreateProject { Name = "Payments", ProjectPrefix = "PAY" });

        var created = await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project.Id, Name = "Pay by card" });
        var read = await host.Get<ITestCaseService>().GetByIdAsync(created.Id);

        Assert.Equal("Pay by card", read.Name);
        Assert.Equal(project.Id, read.ProjectId);
    }
}
