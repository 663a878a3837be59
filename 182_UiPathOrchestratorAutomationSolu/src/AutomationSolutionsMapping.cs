using AutoMapper;

namespace UiPath.Orchestrator.AutomationSolutions;

/// <summary>
/// A solution's queue spec and the application's queue definition, both ways (the install creates
/// queues from specs, the export writes specs from queues); the retention fields and the solution
/// keys are the solution's own.
/// </summary>
internal class AutomationSolutionsMapping : Profile
{
    public AutomationSolutionsMapping()
    {
        CreateMap<Resources.V1.QueueDefinitionDto, Application.Dto.Queues.QueueDefinitionDto>();
        CreateMap<Application.Dto.Queues.QueueDefinitionDto, Resources.V1.QueueDefinitionDto>()
            .ForMember(d => d.RetentionAction, o => o.Ignore())
            .ForMember(d => d.RetentionPeriod, o => o.Ignore())
            .ForMember(d => d.SolutionResourceKey, o => o.MapFrom(s => s.Key.ToString()))
            .ForMember(d => d.ReleaseRefKey, o => o.Ignore())
            .ForMember(d => d.ProcessScheduleRefKey, o => o.Ignore());
    }
}
