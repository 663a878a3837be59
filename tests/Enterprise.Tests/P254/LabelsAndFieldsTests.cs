using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using Xunit;

namespace Enterprise.Tests.P254;

public class LabelsAndFieldsTests
{
    [Fact]
    public async Task Labels_added_to_several_test_cases_are_kept_once_per_case_whatever_their_case()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var ids = new[] { "a", "b" }.Select(name => host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = name }).Result.Id).ToArray();
        var labels = host.Get<IObjectLabelService>();

        await labels.AddLabelsForObjectIdsAsync(new BulkAddLabels { ProjectId = project, ObjectType = ObjectType.TestCase, ObjectIds = ids, Labels = new[] { "smoke" } });
        await labels.AddLabelsForObjectIdsAsync(new BulkAddLabels { ProjectId = project, ObjectType = ObjectType.TestCase, ObjectIds = ids, Labels = new[] { "Smoke", "nightly", "NIGHTLY" } });

        foreach (var id in ids)
        {
            Assert.Equal(new[] { "nightly", "smoke" }, (await labels.GetLabelsByObjectIdAsync(id)).Select(l => l.Name).OrderBy(n => n));
        }
    }

    [Fact]
    public async Task Adding_labels_a_case_already_has_with_RemoveOtherLabels_drops_its_other_labels()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var id = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "a" })).Id;
        var labels = host.Get<IObjectLabelService>();

        await labels.AddLabelsForObjectIdsAsync(new BulkAddLabels { ProjectId = project, ObjectType = ObjectType.TestCase, ObjectIds = new[] { id }, Labels = new[] { "smoke", "nightly" } });
        await labels.AddLabelsForObjectIdsAsync(new BulkAddLabels { ProjectId = project, ObjectType = ObjectType.TestCase, ObjectIds = new[] { id }, Labels = new[] { "smoke" }, RemoveOtherLabels = true });

        Assert.Equal("smoke", Assert.Single(await labels.GetLabelsByObjectIdAsync(id)).Name);
    }

    [Fact]
    public async Task Too_many_objects_or_labels_in_one_request_are_refused()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var labels = host.Get<IObjectLabelService>();

        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => labels.AddLabelsForObjectIdsAsync(new BulkAddLabels
            { ProjectId = project, ObjectType = ObjectType.TestCase, ObjectIds = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() }, Labels = new[] { "smoke" } }));
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => labels.AddLabelsForObjectIdsAsync(new BulkAddLabels
            { ProjectId = project, ObjectType = ObjectType.TestCase, ObjectIds = new[] { Guid.NewGuid() }, Labels = new[] { "a", "b", "c", "d" } }));
    }

    [Fact]
    public async Task A_new_test_case_gets_each_custom_field_of_its_project_with_its_default_and_the_value_can_be_set_by_name()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        await host.Get<ICustomFieldDefinitionService>().CreateAsync(new CreateCustomFieldDefinition { ProjectId = project, ObjectType = ObjectType.TestCase, Name = "Priority", DefaultValue = "medium" });
        var testCase = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id;
        var values = host.Get<ICustomFieldValueService>();

        var value = Assert.Single(await values.GetCustomFieldValues(testCase));
        Assert.Equal(("Priority", "medium"), (value.Name, value.Value));
        await values.UpdateAsync(new UpdateCustomFieldValueByNameAndObjectId { ObjectId = testCase, ObjectType = ObjectType.TestCase, Name = "Priority", Value = "high" });
        Assert.Equal("high", Assert.Single(await host.Get<ICustomFieldValueService>().GetCustomFieldValues(testCase)).Value);
        await Assert.ThrowsAsync<CustomNotFoundException>(() => values.CreateAsync(new CreateCustomFieldValue { ObjectId = Guid.NewGuid(), ObjectType = ObjectType.TestCase, Name = "Priority", Value = "low" }));
    }
}
