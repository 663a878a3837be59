/*
 * AutoMapper profile for XRay test executions. It maps an Orchestrator sync event to background
 * task arguments, hub execution events to create and update commands, and those commands and
 * entities to entities and DTOs.
 */
using AutoMapper;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.XRay.Connector.BackgroundTasks;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.XRay.Connector.Mapping;

public class XRayTestExecutionProfile : Profile
{
    public XRayTestExecutionProfile()
    {
        // The synchronized execution's TestExecutionId becomes the task's TmTestExecutionId, the
        // hub-side execution the task works on.
        CreateMap<OrchestratorTestExecutionSynchronized, XRayOrchestratorBackgroundTaskArgs>()
            .ForMember(dest => dest.TmTestExecutionId, opts => opts.MapFrom(src => src.TestExecutionId));
        CreateMap<XRayTestExecutionEntity, XRayTestExecutionDto>();
        // The event's own Id is the hub execution id, so it is stored as TmTestExecutionId. The
        // update map below does the same.
        CreateMap<TestExecutionCreated, CreateXRayTestExecution>()
            .ForMember(dest => dest.TmTestExecutionId, opt => opt.MapFrom(src => src.Id));
        CreateMap<CreateXRayTestExecution, XRayTestExecutionEntity>();
        CreateMap<TestExecutionUpdated, UpdateXRayTestExecution>()
            .ForMember(dest => dest.TmTestExecutionId, opt => opt.MapFrom(src => src.Id));
        CreateMap<UpdateXRayTestExecution, XRayTestExecutionEntity>();
    }
}
