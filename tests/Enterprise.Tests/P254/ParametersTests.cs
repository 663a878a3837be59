using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.TestManagement.Validators;
using Xunit;

namespace Enterprise.Tests.P254;

public class ParametersTests
{
    [Fact]
    public async Task A_test_case_parameter_is_found_under_its_owner_only_listed_by_name_prefix_and_updated()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testCase = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id;
        var parameters = host.Get<IParameterService>();

        var amount = await parameters.CreateAsync(new CreateParameter { ObjectType = ObjectType.TestCase, ObjectId = testCase, Name = "amount", DefaultValue = "10" });
        await parameters.CreateAsync(new CreateParameter { ObjectType = ObjectType.TestCase, ObjectId = testCase, Name = "currency", DefaultValue = "EUR" });
        await parameters.UpdateAsync(new UpdateParameter { ObjectType = ObjectType.TestCase, ObjectId = testCase, Id = amount.Id, Name = "amount", DefaultValue = "20" });

        Assert.Equal("20", (await parameters.GetByIdObjectIdAsync(amount.Id, ObjectType.TestCase, testCase)).DefaultValue);
        await Assert.ThrowsAsync<CustomNotFoundException>(() => parameters.GetByIdObjectIdAsync(amount.Id, ObjectType.TestCase, Guid.NewGuid()));
        var listed = await parameters.GetAllByObjectIdAsync(ObjectType.TestCase, testCase, new PagingSortingSearchRequestModel { Search = "cur" });
        Assert.Equal("currency", Assert.Single(listed.Items).Name);
        Assert.Equal(2, (await parameters.GetAllByObjectIdAsync(ObjectType.TestCase, testCase, new PagingSortingSearchRequestModel())).TotalItems);
    }

    [Fact]
    public async Task A_parameter_of_a_missing_test_case_is_refused()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();

        await Assert.ThrowsAsync<CustomNotFoundException>(() => host.Get<IParameterService>().CreateAsync(
            new CreateParameter { ObjectType = ObjectType.TestCase, ObjectId = Guid.NewGuid(), Name = "amount" }));
    }

    [Fact]
    public void An_update_without_a_name_is_a_validation_error()
    {
        var result = new UpdateParameterRequestValidator().Validate(new UpdateParameterRequest { DefaultValue = "" });

        Assert.Equal(new[] { ErrorCodes.Validation_Common_Name_Blank }, result.Errors.Select(e => e.ErrorMessage));
    }

    [Fact]
    public async Task A_bulk_delete_counts_the_failed_ids_refuses_an_empty_or_oversized_list_and_an_owner_delete_removes_all()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testCase = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id;
        var parameters = host.Get<IParameterService>();
        var ids = new[] { "a", "b", "c" }.Select(n => parameters.CreateAsync(new CreateParameter { ObjectType = ObjectType.TestCase, ObjectId = testCase, Name = n }).Result.Id).ToArray();

        var result = await parameters.BulkDeleteAsync(new BulkDeleteRequestDto { Ids = new[] { ids[0], Guid.NewGuid() } }, ObjectType.TestCase, testCase);

        Assert.Equal((1, 1), (result.Passed, result.Failed));
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => parameters.BulkDeleteAsync(new BulkDeleteRequestDto { Ids = Array.Empty<Guid>() }, ObjectType.TestCase, testCase));
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => parameters.BulkDeleteAsync(new BulkDeleteRequestDto { Ids = new Guid[4] }, ObjectType.TestCase, testCase));
        await parameters.DeleteAllByObjectIdAsync(testCase);
        Assert.Equal(0, (await parameters.GetAllByObjectIdAsync(ObjectType.TestCase, testCase, new PagingSortingSearchRequestModel())).TotalItems);
    }
}
