using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Controllers;
using Xunit;

namespace Enterprise.Tests.P254;

/// <summary>
/// The PATCH endpoints: a json-patch of the DTO, as the request binds it, applied by the
/// controller made by the container as the web program's controller activator makes it.
/// </summary>
public class PatchTests
{
    [Fact]
    public async Task A_test_case_is_renamed_by_a_patch_of_its_dto()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testCase = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id;
        var controller = ActivatorUtilities.CreateInstance<TestCasesController>(host.Provider);

        Assert.IsType<NoContentResult>(await controller.Patch(testCase, new JsonPatchDocument<TestCaseDto>().Replace(t => t.Name, "Pay by cash")));

        Assert.Equal("Pay by cash", (await host.Get<ITestCaseService>().GetByIdAsync(testCase)).Name);
    }

    [Fact]
    public async Task A_test_set_is_renamed_by_a_patch_of_its_dto()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testSet = (await host.Get<ITestSetService>().CreateAsync(new CreateTestSet { ProjectId = project, Name = "Smoke" })).Id;
        var controller = ActivatorUtilities.CreateInstance<TestSetsController>(host.Provider);

        Assert.IsType<NoContentResult>(await controller.Patch(testSet, new JsonPatchDocument<TestSetDto>().Replace(t => t.Name, "Regression")));

        Assert.Equal("Regression", (await host.Get<ITestSetService>().GetByIdAsync(testSet)).Name);
    }
}
