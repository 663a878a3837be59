/*
 * AutoMapper profile for test steps. It maps requests to commands, commands to entities, entities
 * to DTOs, and commands and entities to events, and maps JSON patch documents from the DTO type to
 * the entity type. Members match by name except where configured.
 */
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Domain;
using AutoMapper;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Operations;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class TestStepProfile : Profile
{
    public TestStepProfile()
    {
        this.CreateMap<TestStepEntity, TestStepDto>();

        //update
        this.CreateMap<UpdateTestStep, TestStepEntity>();
        this.CreateMap<UpdateTestStepRequest, UpdateTestStep>();

        //create
        this.CreateMap<CreateTestStep, TestStepEntity>();
        this.CreateMap<CreateTestStepRequest, CreateTestStep>();

        this.CreateMap<MoveTestStepToPositionRequest, MoveTestStepToPosition>();
        this.CreateMap<CreateStepsFromTaskCaptureRecordingRequest, Abstractions.Commands.CreateStepsFromTaskCaptureRecording>();

        this.CreateMap<MoveTestStepToPosition, TestStepEntity>();

        this.CreateMap<CreateTestStep, TestStepCreated>();

        this.CreateMap<UpdateTestStep, TestStepUpdated>();
        this.CreateMap<TestStepEntity, TestStepUpdated>();

        // A single delete becomes a TestStepsDeleted event holding a one-element Id collection,
        // e.g. Id 7 gives [7]. Single and bulk deletes therefore share one event shape.
        this.CreateMap<DeleteTestStep, TestStepsDeleted>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => new[] { src.Id }));

        // Bulk deletes collect the ids of the given entities in order; an empty sequence gives an
        // empty Id list.
        this.CreateMap<IEnumerable<TestStepEntity>, TestStepsDeleted>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Select(x => x.Id).ToList()));

        this.CreateMap<DeleteTestStepsByTestCaseId, TestStepsDeleted>();

        //json-patch
        this.CreateMap<JsonPatchDocument<TestStepDto>, JsonPatchDocument<TestStepEntity>>();
        this.CreateMap<Operation<TestStepDto>, Operation<TestStepEntity>>();
    }
}
