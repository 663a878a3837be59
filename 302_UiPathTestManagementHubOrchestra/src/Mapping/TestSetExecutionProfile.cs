/*
 * AutoMapper profile that moves test set execution data between Orchestrator DTOs, commands, the
 * stored entity, outgoing DTOs and domain events. Orchestrator DTOs become create or update
 * commands, commands are applied onto TestSetExecutionEntity, and entities or DTOs are turned back
 * into DTOs or import commands. Conditions on Version, StartTime and EndTime mean a null source
 * value leaves the destination member as it was, which matters when mapping onto an existing
 * entity.
 */
using System;
using AutoMapper;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages;
using UiPath.TestManagementHub.Orchestrator.Converters;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using ExecutionStatus = UiPath.TestManagementHub.TestManagement.Abstractions.Enums.TestExecutionStatus;

namespace UiPath.TestManagementHub.Orchestrator.Mapping;

public class TestSetExecutionProfile : Profile
{
    public TestSetExecutionProfile()
    {
        // TestSetKey becomes null when TestSet is missing or its Key is Guid.Empty, so an empty
        // GUID is never carried as a real key. FolderId is not filled by this map.
        CreateMap<OrchestratorTestSetExecutionDto, CreateTestSetExecution>()
            .ForMember(dest => dest.TestSetExecutionId, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.TestSetKey, opt => opt.MapFrom(src => src.TestSet != null && src.TestSet.Key != Guid.Empty ? src.TestSet.Key : (Guid?)null))
            .Ignore(dest => dest.FolderId);

        CreateMap<CreateTestSetExecution, TestSetExecutionEntity>();

        // With a null source Version, the destination Version is not assigned and keeps its
        // default.
        CreateMap<TestSetExecutionEntity, TestSetExecutionDto>()
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version is not null));

        CreateMap<TestSetExecutionEntity, TestSetExecutionWithFolderDto>()
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version is not null));
        
        CreateMap<TestSetExecutionDto, TestSetExecutionWithFolderDto>()    
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version is not null));

        CreateMap<TestSetExecutionDto, UpdateTestSetExecution>()
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version is not null));

        // The Orchestrator Id goes to TestSetExecutionId, and the command's own Id is ignored so
        // it is not overwritten by that value.
        CreateMap<OrchestratorTestSetExecutionDto, UpdateTestSetExecution>()
            .ForMember(dest => dest.TestSetExecutionId, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.TestSetKey, opt => opt.MapFrom(src => src.TestSet != null && src.TestSet.Key != Guid.Empty ? src.TestSet.Key : (Guid?)null))
            .Ignore(dest => dest.Id);
        
        // Applying an update keeps the entity's Id and IsReExecutionRunning. StartTime and EndTime
        // are replaced only when set: an update with only EndTime keeps the stored StartTime.
        CreateMap<UpdateTestSetExecution, TestSetExecutionEntity>()
            .ForMember(dest => dest.Id, opt => opt.Ignore())
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version is not null))
            .ForMember(dest => dest.StartTime, opt => opt.Condition(source => source.StartTime.HasValue))
            .ForMember(dest => dest.EndTime, opt => opt.Condition(source => source.EndTime.HasValue))
            .ForMember(dest => dest.IsReExecutionRunning, opt => opt.Ignore());

        // A reset keeps the entity's Id, StartTime and EndTime and overwrites Version only when
        // the command has one.
        CreateMap<ResetTestSetExecution, TestSetExecutionEntity>()
            .ForMember(dest => dest.Id, opt => opt.Ignore())
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version is not null))
            .ForMember(dest => dest.StartTime, opt => opt.Ignore())
            .ForMember(dest => dest.EndTime, opt => opt.Ignore());

        CreateMap<UpdateTestSetExecution, TestSetExecutionDto>()
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version is not null));

        CreateMap<TestExecutionEntity, CreateTestExecutionFromImport>();
        CreateMap<TestExecutionEntity, UpdateTestExecutionFromImport>();

        // StartTime and EndTime are renamed to ExecutionStart and ExecutionFinished. Id is
        // ignored, so the DTO's Id does not become the test execution Id.
        CreateMap<TestSetExecutionDto, UpdateTestExecutionFromImport>()
            .ForMember(dest => dest.ExecutionStart, opt => opt.MapFrom(src => src.StartTime))
            .ForMember(dest => dest.ExecutionFinished, opt => opt.MapFrom(src => src.EndTime))
            .ForMember(dest => dest.Id, opt => opt.Ignore());

        // StatusConverter produces each whole enum value, so there is no name-based member mapping
        // between the two status types.
        CreateMap<TestExecutionStatus, ExecutionStatus>().ConvertUsing<StatusConverter>();

        // Orchestrator organization units are mapped to folders: OrganizationUnitId becomes
        // FolderId and OrganizationUnitKey becomes FolderKey.
        CreateMap<LedgerTestSetExecution, TestSetExecutionCreated>()
            .ForMember(dest => dest.TestSetExecutionId, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.FolderId, opt => opt.MapFrom(src => src.OrganizationUnitId))
            .ForMember(dest => dest.FolderKey, opt => opt.MapFrom(src => src.OrganizationUnitKey));

        CreateMap<TestSetExecutionEvent, TestSetExecutionStarted>()
            .ForMember(dest => dest.TestSetExecutionId, opt => opt.MapFrom(src => src.Id));

        // The same TestSetExecutionEvent source feeds both the started and the finished event,
        // each taking its Id as TestSetExecutionId.
        CreateMap<TestSetExecutionEvent, TestSetExecutionFinished>()
            .ForMember(dest => dest.TestSetExecutionId, opt => opt.MapFrom(src => src.Id));
    
        // A status update overwrites Version, StartTime and EndTime only when the command supplies
        // them.
        CreateMap<UpdateTestSetExecutionStatus, TestSetExecutionEntity>()
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version is not null))
            .ForMember(dest => dest.StartTime, opt => opt.Condition(source => source.StartTime.HasValue))
            .ForMember(dest => dest.EndTime, opt => opt.Condition(source => source.EndTime.HasValue));
    }
}
