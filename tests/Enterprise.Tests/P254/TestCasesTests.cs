using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using Xunit;

namespace Enterprise.Tests.P254;

public class TestCasesTests
{
    [Fact]
    public async Task A_test_case_gets_the_next_key_of_its_project_and_an_automated_one_the_system_label()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testCases = host.Get<ITestCaseService>();

        var manual = await testCases.CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" });
        var automated = await testCases.CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by cash", AutomationId = Guid.NewGuid() });

        var read = await testCases.GetByIdAsync(manual.Id);
        Assert.Equal("Pay by card", read.Name);
        Assert.Equal(new[] { "PAY:1", "PAY:2" }, new[] { read.ObjKey, (await testCases.GetByIdAsync(automated.Id)).ObjKey });
        Assert.Empty(await host.Get<IObjectLabelService>().GetLabelsByObjectIdAsync(manual.Id));
        var label = Assert.Single(await host.Get<IObjectLabelService>().GetLabelsByObjectIdAsync(automated.Id));
        Assert.Equal("automated", label.Name);
        Assert.True(label.SystemLabel);
    }

    [Fact]
    public async Task An_automation_already_linked_to_a_test_case_cannot_be_linked_to_another()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var automation = Guid.NewGuid();
        await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card", AutomationId = automation });

        await Assert.ThrowsAsync<CustomDuplicateUniqueConstraintException>(() =>
            host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay again", AutomationId = automation }));
    }

    [Fact]
    public async Task Steps_are_numbered_in_order_an_inserted_one_shifts_the_rest_and_the_manual_label_lasts_while_steps_do()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        using var inProject = host.Request(project);
        var testCase = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id;
        var steps = host.Get<ITestStepService>();

        await steps.CreateAllAsync(testCase, new[] { new CreateTestStep { Description = "open" }, new CreateTestStep { Description = "pay" } });
        var first = await steps.CreateAsync(new CreateTestStep { TestCaseId = testCase, OrderNo = 0, Description = "sign in" });

        Assert.Equal(new[] { "sign in", "open", "pay" }, (await steps.GetByTestCaseIdAsync(testCase)).OrderBy(s => s.OrderNo).Select(s => s.Description));
        Assert.Equal("manual", Assert.Single(await host.Get<IObjectLabelService>().GetLabelsByObjectIdAsync(testCase)).Name);

        foreach (var step in (await steps.GetByTestCaseIdAsync(testCase)).ToList())
        {
            await steps.DeleteAsync(new DeleteTestStep { Id = step.Id });
        }
        Assert.Empty(await host.Get<IObjectLabelService>().GetLabelsByObjectIdAsync(testCase));
    }
}
