/*
 * Registers AutoMapper mappings for test case executions as they move from Orchestrator data into
 * commands, stored entities, API DTOs and events. Orchestrator execution DTOs feed create and
 * update commands, which are then applied to TestCaseExecutionEntity. Several maps copy Version
 * only when the source holds one. Outgoing maps rename fields so the API and event contracts get
 * their own names.
 */
using System;
using AutoMapper;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Converters;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Mapping;

public class TestCaseExecutionProfile : Profile
{
    public TestCaseExecutionProfile()
    {
        // The Orchestrator Id becomes TestCaseExecutionId, and UniqueId and AppVersion are read
        // from the nested TestCase.Definition. TestSetExecutionId is not mapped here, so the
        // caller has to set it after mapping.
        CreateMap<OrchestratorTestCaseExecutionDto, CreateTestCaseExecution>()
            .ForMember(dest => dest.TestCaseExecutionId, opt => opt.MapFrom(src => src.Id))
            .ForPath(dest => dest.UniqueId, opt => opt.MapFrom(src => src.TestCase.Definition.UniqueId))
            .ForPath(dest => dest.AppVersion, opt => opt.MapFrom(src => src.TestCase.Definition.AppVersion))
            .Ignore(x => x.TestSetExecutionId);
        // Maps by matching property names only, so renaming a property on either side silently
        // drops that value.
        CreateMap<CreateTestCaseExecution, TestCaseExecutionEntity>();

        CreateMap<TestCaseExecutionEntity, TestCaseExecutionDto>()
            .ForMember(dest => dest.Version, opt =>
            {
                // A null Version on the entity leaves the DTO's Version untouched instead of
                // copying null over it.
                opt.Condition(source => source.Version != null);
            });

        // Takes the automation test name and package identifier from the definition; TestCaseId is
        // not mapped and must be supplied separately.
        CreateMap<OrchestratorTestCaseExecutionDto, UpdateTestCaseAutomationNames>()
            .ForMember(dest => dest.AutomationTestCaseName, opt => opt.MapFrom(src => src.TestCase.Definition.Name))
            .ForMember(dest => dest.AutomationProjectName, opt => opt.MapFrom(src => src.TestCase.Definition.PackageIdentifier))
            .Ignore(dest => dest.TestCaseId);

        CreateMap<OrchestratorTestCaseExecutionDto, UpdateTestCaseExecution>()
            .ForMember(dest => dest.TestCaseExecutionId, opt => opt.MapFrom(src => src.Id))
            .Ignore(dest => dest.Id);

        CreateMap<UpdateTestCaseExecution, TestCaseExecutionEntity>()
            .ForMember(dest => dest.Id, opt => opt.Ignore())
            .ForMember(dest => dest.Version, opt =>
            {
                // A null Version keeps the entity's current Version.
                opt.Condition(source => source.Version != null);
            });

        // The status-to-result translation is delegated entirely to ResultConverter.
        CreateMap<TestExecutionStatus, Result>()
            .ConvertUsing<ResultConverter>();

        CreateMap<RobotLogDto, RobotLogApiDto>();

        CreateMap<TestCaseAssertionDto, OrchestratorAssertionApiDto>();

        CreateMap<TestCaseExecutionAttachmentDto, OrchestratorTestCaseExecutionAttachmentApiDto>();

        CreateMap<TestCaseOrchestratorDto, TestCaseOrchestratorApiDto>();

        CreateMap<TestCaseDefinitionDto, TestCaseDefinitionOrchestratorApiDto>();

        CreateMap<OrchestratorTestCaseExecutionDto, OrchestratorTestCaseExecutionApiDto>()
            .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.Status.ToString()));

        CreateMap<LedgerTestCaseExecution, TestCaseExecutionCreated>()
            .ForMember(dest => dest.TestCaseExecutionId, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.FolderId, opt => opt.MapFrom(src => src.OrganizationUnitId))
            .ForMember(dest => dest.FolderKey, opt => opt.MapFrom(src => src.OrganizationUnitKey));

        CreateMap<TestCaseExecutionEvent, TestCaseExecutionStarted>()
            .ForMember(dest => dest.TestCaseExecutionId, opt => opt.MapFrom(src => src.Id));

        CreateMap<TestCaseExecutionEvent, TestCaseExecutionFinished>()
            .ForMember(dest => dest.TestCaseExecutionId, opt => opt.MapFrom(src => src.Id));

        // As with updates, a null Version does not overwrite the stored one.
        CreateMap<UpdateTestCaseExecutionStatus, TestCaseExecutionEntity>()
            .ForMember(dest => dest.Version, opt =>
            {
                opt.Condition(source => source.Version != null);
            });

        CreateMap<TestCaseAssertionDto, CreateTestCaseLogAssertion>()
            .ForMember(dest => dest.HasAttachment, opt => opt.MapFrom(source => source.HasScreenshot))
            .ForMember(dest => dest.Timestamp, opt => opt.MapFrom(source => source.Created))
            .Ignore(dest => dest.Id);
    }
}
