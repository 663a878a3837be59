/*
 * Translates Azure DevOps work item webhook payloads into the connector's create, update and
 * delete commands using AutoMapper. Create and delete payloads are read straight from Resource,
 * while update payloads are read from Resource.Revision. The automated-entity maps extend the
 * plain ones through IncludeBase. The last two maps turn update commands into create commands.
 */
using AutoMapper;
using UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Mapping;

#nullable enable
public class AzureDevOpsEntityProfile : Profile
{
    public AzureDevOpsEntityProfile()
    {
        // Only the work item id is configured here, converted to a string. Any other same-named
        // destination members are filled by AutoMapper's name convention.
        CreateMap<WorkItemWebHookDto<string>, DeleteAzureDevOpsEntity>()
            .ForMember(dst => dst.AzureDevOpsId, opts => opts.MapFrom(src => src.Resource.Id.ToString()));
        
        CreateMap<WorkItemWebHookDto<string>, CreateAzureDevOpsEntity>()
            .ForMember(dst => dst.Name, opts => opts.MapFrom(src => src.Resource.Fields.SystemTitle))
            .ForMember(dst => dst.Description, opts => opts.MapFrom(src => src.Resource.Fields.SystemDescription))
            .ForMember(dst => dst.AzureDevOpsId, opts => opts.MapFrom(src => src.Resource.Id.ToString()))
            .ForMember(dst => dst.AzureDevOpsRevision, opts => opts.MapFrom(src => src.Resource.Rev.ToString()))
            .ForMember(dst => dst.AzureDevOpsDisplayUrl, opts => opts.MapFrom(src => src.Data.DisplayUrl));
        
        // IncludeBase reuses the five member rules of the create map above, so only the three
        // automation fields are added. The base map must stay registered for this map to be valid.
        CreateMap<WorkItemWebHookDto<string>, CreateAutomatedAzureDevOpsEntity>()
            .IncludeBase<WorkItemWebHookDto<string>, CreateAzureDevOpsEntity>()
            .ForMember(dst => dst.AutomationId, opts => opts.MapFrom(src => src.Resource.Fields.UiPathAutomationId))
            .ForMember(dst => dst.AutomationTestCaseName, opts => opts.MapFrom(src => src.Resource.Fields.UiPathAutomationTestName))
            .ForMember(dst => dst.AutomationProjectName, opts => opts.MapFrom(src => src.Resource.Fields.UiPathProjectName));
        
        // In update payloads the current field values sit under Resource.Revision. Resource.Fields
        // holds change entries instead, so PushToTmId takes the NewValue of its entry rather than
        // a plain field.
        CreateMap<WorkItemWebHookDto<FieldUpdateDto>, UpdateAzureDevOpsEntity>()
            .ForMember(dst => dst.Name, opts => opts.MapFrom(src => src.Resource.Revision.Fields.SystemTitle))
            .ForMember(dst => dst.Description, opts => opts.MapFrom(src => src.Resource.Revision.Fields.SystemDescription))
            .ForMember(dst => dst.AzureDevOpsId, opts => opts.MapFrom(src => src.Resource.Revision.Id.ToString()))
            .ForMember(dst => dst.AzureDevOpsRevision, opts => opts.MapFrom(src => src.Resource.Revision.Rev.ToString()))
            .ForMember(dst => dst.AzureDevOpsDisplayUrl, opts => opts.MapFrom(src => src.Data.DisplayUrl))
            .ForMember(dst => dst.PushToTmId, opts => opts.MapFrom(src => src.Resource.Fields.UiPathPushToTestManagerId.NewValue));
        
        CreateMap<WorkItemWebHookDto<FieldUpdateDto>, UpdateAutomatedAzureDevOpsEntity>()
            .IncludeBase<WorkItemWebHookDto<FieldUpdateDto>, UpdateAzureDevOpsEntity>()
            .ForMember(dst => dst.AutomationId, opts => opts.MapFrom(src => src.Resource.Revision.Fields.UiPathAutomationId))
            .ForMember(dst => dst.AutomationTestCaseName, opts => opts.MapFrom(src => src.Resource.Revision.Fields.UiPathAutomationTestName))
            .ForMember(dst => dst.AutomationProjectName, opts => opts.MapFrom(src => src.Resource.Revision.Fields.UiPathProjectName));

        // No member rules are given, so values copy only between properties with matching names.
        CreateMap<UpdateAzureDevOpsEntity, CreateAzureDevOpsEntity>();
        
        CreateMap<UpdateAutomatedAzureDevOpsEntity, CreateAutomatedAzureDevOpsEntity>();
    }
}
