using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Operations;
using AutoMapper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

/// <summary>
/// Test case maps: entity to DTOs and events, requests to commands, commands to the entity, and the
/// connector's test case events to commands (as the requirement profile does for requirements).
/// </summary>
public class TestCaseProfile : Profile
{
    public TestCaseProfile()
    {
        CreateMap<TestCaseEntity, TestCaseDto>();
        CreateMap<TestCaseEntity, TestCaseLegacyDto>();
        // Labels are flattened to their names, as in the requirement export.
        CreateMap<TestCaseEntity, TestCaseExportDto>()
            .ForMember(dest => dest.ObjectLabels,
                opt => opt.MapFrom(src => src.ObjectLabels.Select(x => x.Name).ToList()));
        CreateMap<TestCaseEntity, TestCaseUpdated>();
        CreateMap<TestCaseEntity, TestCaseDeleted>();
        CreateMap<TestCaseEntity, TestCaseCreated>();

        CreateMap<CloneRequest<CloneTestCaseRequest>, CloneCommand<CloneTestCase>>();
        CreateMap<CloneTestCaseRequest, CloneTestCase>();
        CreateMap<CloneTestCase, TestCase>();

        // Commands
        CreateMap<CreateTestCaseRequest, CreateTestCase>();
        CreateMap<CreateTestCase, TestCaseEntity>();
        CreateMap<CreateTestCase, TestCaseCreated>();
        CreateMap<UpdateTestCase, TestCaseEntity>();
        CreateMap<UpdateTestCase, TestCaseUpdated>();
        CreateMap<UpdateTestCaseAutomationRequest, UpdateTestCaseAutomation>();
        CreateMap<UpdateTestCaseAutomation, TestCaseEntity>();
        CreateMap<UnlinkTestCase, TestCaseUnlinked>();
        // the update hook clears the link; the command sets nothing on the entity
        CreateMap<UnlinkTestCase, TestCaseEntity>().ForAllMembers(opt => opt.Ignore());
        CreateMap<UpdateTestCaseAutomationNames, TestCaseEntity>();
        CreateMap<TrackModification, TestCaseEntity>();
        // json-patch: a patch of the DTO is applied to the stored entity
        CreateMap<JsonPatchDocument<TestCaseDto>, JsonPatchDocument<TestCaseEntity>>();
        CreateMap<Operation<TestCaseDto>, Operation<TestCaseEntity>>();

        // Connector events
        CreateMap<ConnectorTestCaseCreated, CreateTestCase>();
        CreateMap<ConnectorTestCaseUpdated, UpdateTestCase>();
        // an update for a test case not known here creates it (ConnectorTestCaseHandler)
        CreateMap<ConnectorTestCaseUpdated, CreateTestCase>();
        CreateMap<ConnectorTestCaseDeleted, UnlinkTestCase>();

        CreateMap<TestCaseLogEntity, TestCaseResultDto>();
    }
}
