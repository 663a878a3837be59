using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Controllers;
using UiPath.TestManagementHub.TestManagement.Services;
using Xunit;

namespace Enterprise.Tests.P254;

/// <summary>
/// The module's endpoints as their controllers answer a request: each controller made by the
/// container, as the web program's controller activator makes it, and its action called with what
/// the request binds to it. Routing, sign-in and the permission filters belong to the web program
/// (231); the policies and permissions the actions ask for are checked in ControllerAuthorizationTests.
/// </summary>
public class EndpointsTests
{
    private static T Controller<T>(IServiceProvider services) => ActivatorUtilities.CreateInstance<T>(services);

    [Fact]
    public async Task A_test_case_is_created_at_its_address_read_exported_from_the_routes_project_and_deleted()
    {
        // the task queue's own store is SQL Server's: here it keeps the queued tasks in memory
        var queue = new Enterprise.Tests.P344.InMemoryQueueStore<UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks.CoreBackgroundTask>(
            new UiPath.Scheduler.Core.BackgroundTasks.BackgroundTaskQueueConfig { QueueName = "BackgroundTasks" });
        // the export reads pages of this length until one comes back short (a length of 0 never ends)
        using var host = new TestManagementHost((services, _) => services.AddSingleton<UiPath.Scheduler.Core.BackgroundTasks.IBackgroundTaskQueueStore<UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks.CoreBackgroundTask>>(queue),
            ("ApplicationConfiguration:MaxDownloadExcelObjectPerPage", "500"));
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var other = await host.AddProject("OPS");
        await host.Get<ITestCaseService>().CreateAsync(new UiPath.TestManagementHub.TestManagement.Abstractions.Commands.CreateTestCase { ProjectId = other, Name = "Restart" });
        var controller = Controller<TestCasesController>(host.Provider);

        var created = Assert.IsType<CreatedAtActionResult>((await controller.Create(new CreateTestCaseRequest { ProjectId = project, Name = "Pay by card" })).Result);
        var testCase = Assert.IsType<TestCaseDto>(created.Value);
        Assert.Equal((nameof(TestCasesController.GetById), testCase.Id, project), (created.ActionName, created.RouteValues["id"], created.RouteValues["projectId"]));
        var read = Assert.IsType<OkObjectResult>((await controller.GetById(testCase.Id)).Result);
        Assert.Equal("Pay by card", ((TestCaseDto)read.Value).Name);
        var file = Assert.IsType<FileContentResult>(await controller.Export(project, "https://tm.example", "PAY", new TestCasesFilterRequestModel { ProjectId = other }));
        Assert.StartsWith("PAY-TestCase-", file.FileDownloadName);
        Assert.Contains("Pay by card", ExportTests.Cells(file.FileContents));
        Assert.DoesNotContain("Restart", ExportTests.Cells(file.FileContents));
        Assert.IsType<NoContentResult>(await controller.Delete(testCase.Id));

        using var after = host.Provider.CreateScope();
        await Assert.ThrowsAsync<CustomNotFoundException>(() => after.ServiceProvider.GetRequiredService<ITestCaseService>().GetByIdAsync(testCase.Id));
        // its clean-up is queued
        Assert.Contains(nameof(UiPath.TestManagementHub.TestManagement.BackgroundTasks.CleanUpBackgroundTaskHandler), Assert.Single(queue.Tasks).HandlerType);
    }

    [Fact]
    public async Task A_requirement_is_created_at_its_address_renamed_and_gets_test_cases_assigned_to_the_routes_requirement()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testCase = (await host.Get<ITestCaseService>().CreateAsync(new UiPath.TestManagementHub.TestManagement.Abstractions.Commands.CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id;
        // the defect facade reaches the attachment module, which these endpoints do not call
        var controller = ActivatorUtilities.CreateInstance<RequirementsController>(host.Provider,
            DispatchProxy.Create<IDefectFacade, TestManagementHost.RefusingProxy<IDefectFacade>>());

        var created = Assert.IsType<CreatedAtActionResult>(await controller.Create(new CreateRequirementRequest { ProjectId = project, Name = "Refunds" }));
        var requirement = Assert.IsType<RequirementDto>(created.Value);
        Assert.Equal((nameof(RequirementsController.GetById), requirement.Id, project), (created.ActionName, created.RouteValues["Id"], created.RouteValues["ProjectId"]));
        Assert.IsType<NoContentResult>(await controller.Update(requirement.Id, new UpdateRequirementRequest { Name = "Refunds in a day" }));
        Assert.IsType<NoContentResult>(await controller.AssignTestCases(requirement.Id, new AssignTestCasesToRequirementRequest { TestCaseIds = new[] { testCase } }));

        using var scope = host.Provider.CreateScope();
        var requirements = scope.ServiceProvider.GetRequiredService<IRequirementService>();
        Assert.Equal("Refunds in a day", (await requirements.GetByIdAsync(requirement.Id)).Name);
        Assert.Equal(new[] { testCase }, await requirements.GetAssignedTestCaseIdsAsync(requirement.Id));
    }

    [Fact]
    public async Task A_test_set_is_created_at_its_address_given_test_cases_and_started_by_a_user_allowed_to_run_it_but_not_as_a_unit_test_run_nor_by_one_without_the_run_permission()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testCase = (await host.Get<ITestCaseService>().CreateAsync(new UiPath.TestManagementHub.TestManagement.Abstractions.Commands.CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id;
        var controller = Controller<TestSetsController>(host.Provider);

        var created = Assert.IsType<CreatedAtActionResult>(await controller.Create(new CreateTestSetRequest { ProjectId = project, Name = "Smoke" }));
        var testSet = Assert.IsType<TestSetDto>(created.Value);
        Assert.IsType<NoContentResult>(await controller.AssignTestCases(testSet.Id, new[] { testCase }));
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => controller.StartExecute(testSet.Id, project, ExecutionType.Uac));
        // the roles of this host carry no permissions: the user may not run it, an administrator may
        await Assert.ThrowsAsync<CustomForbiddenException>(() => controller.StartExecute(testSet.Id, project));
        ActionResult<TestExecutionDto> started;
        using (host.Get<UiPath.TestManagementHub.WebApiCommon.IOperationContextAccessor>().SetScoped(c => c.WithUserContext(new UiPath.TestManagementHub.Common.Messaging.UserContext
                   { UserId = TestManagementHost.User, IdentityProviderId = TestManagementHost.IdentityUser, UserName = "ada", IsLicensed = true, IsAdmin = true })))
        {
            started = await controller.StartExecute(testSet.Id, project);
        }

        var execution = Assert.IsType<TestExecutionDto>(Assert.IsAssignableFrom<ObjectResult>(started.Result).Value);
        Assert.Equal((testSet.Id, ExecutionType.Manual), (execution.TestSetId, execution.ExecutionType));
    }
}
