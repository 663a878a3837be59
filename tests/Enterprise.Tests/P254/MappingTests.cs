using System;
using AutoMapper;
using UiPath.TestManagementHub.TestManagement;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Domain;
using Xunit;

namespace Enterprise.Tests.P254;

public class MappingTests
{
    private static readonly IMapper Mapper = new MapperConfiguration(TestManagementServiceProviderSetup.AddMappingProfiles).CreateMapper();

    [Fact]
    public void A_test_set_request_becomes_a_command_and_the_stored_set_its_dto_and_events()
    {
        var command = Mapper.Map<CreateTestSet>(new CreateTestSetRequest { Name = "Smoke", Description = "nightly" });
        var entity = Mapper.Map<TestSetEntity>(command);
        entity.Id = Guid.NewGuid();

        Assert.Equal("Smoke", Mapper.Map<TestSetDto>(entity).Name);
        Assert.Equal(entity.Id, Mapper.Map<TestSetDeleted>(entity).Id);
    }

    [Fact]
    public void Removing_test_cases_from_a_set_is_one_event_naming_the_set_and_every_test_case()
    {
        var set = Guid.NewGuid();
        var cases = new[] { Guid.NewGuid(), Guid.NewGuid() };

        var unassigned = Mapper.Map<TestCasesUnassignedFromTestSet>(new[]
        {
            new TestSetTestCaseAssignmentEntity { TestSetId = set, TestCaseId = cases[0] },
            new TestSetTestCaseAssignmentEntity { TestSetId = set, TestCaseId = cases[1] },
        });

        Assert.Equal(set, unassigned.TestSetId);
        Assert.Equal(cases, unassigned.TestCasesUnassigned);
    }
}
