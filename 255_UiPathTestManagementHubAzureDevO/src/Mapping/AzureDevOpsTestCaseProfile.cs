/*
 * Registers AutoMapper conversions that carry Azure DevOps test case data between stored entities,
 * DTOs, commands and the events exchanged with Test Management. Members not configured here are
 * matched by name, so renaming a property on either side of a plain map silently drops that value.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.AzureDevOps.Connector.Domain;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Mapping;
public class AzureDevOpsTestCaseProfile: Profile
{
    public AzureDevOpsTestCaseProfile()
    {
        CreateMap<AzureDevOpsTestCaseEntity, AzureDevOpsTestCaseDto>();
        CreateMap<CreateAzureDevOpsEntity, AzureDevOpsTestCaseEntity>();
        CreateMap<UpdateAutomatedAzureDevOpsEntity, AzureDevOpsTestCaseEntity>().ForMember(dst => dst.AutomationId, opts => opts.MapFrom(src => src.AutomationId));
        // The connector's foreign reference is the Azure DevOps display URL.
        CreateMap<UpdateAutomatedAzureDevOpsEntity, ConnectorTestCaseUpdated>().ForMember(dst => dst.ForeignReference, opts => opts.MapFrom(src => src.AzureDevOpsDisplayUrl));
        CreateMap<CreateAzureDevOpsEntity, ConnectorTestCaseCreated>().ForMember(dst => dst.ProjectId, opts => opts.MapFrom(src => src.TmProjectId)).ForMember(dst => dst.ForeignReference, opts => opts.MapFrom(src => src.AzureDevOpsDisplayUrl));
        CreateMap<AzureDevOpsTestCaseEntity, ConnectorTestCaseCreated>().ForMember(dst => dst.ConnectorTestCaseId, opts => opts.MapFrom(src => src.Id));
        // Ids swap roles here: the connector's own Id becomes ConnectorTestCaseId, while
        // TmEntityId becomes the event's Id.
        CreateMap<AzureDevOpsTestCaseEntity, ConnectorTestCaseUpdated>().ForMember(dst => dst.ConnectorTestCaseId, opts => opts.MapFrom(src => src.Id)).ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.TmEntityId));
        // Ignoring Id means mapping a connection onto an existing event only fills ProjectId and
        // other name-matched members, leaving any Id already set untouched.
        CreateMap<AzureDevOpsConnectionEntity, ConnectorTestCaseUpdated>().ForMember(dst => dst.ProjectId, opts => opts.MapFrom(src => src.TmProjectId)).ForMember(dst => dst.Id, opts => opts.Ignore());
        // Ids are each test case's TmTestCaseId, in input order; an empty collection gives empty
        // Ids.
        CreateMap<IEnumerable<AzureDevOpsTestCaseEntity>, ConnectorTestCasesDeleted>().ForMember(dst => dst.Ids, opts => opts.MapFrom(src => src.Select(tc => tc.TmTestCaseId)));
        CreateMap<AzureDevOpsTestCaseEntity, ConnectorTestCaseDeleted>().ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.TmEntityId)).ForMember(dst => dst.ConnectorTestCaseId, opts => opts.MapFrom(src => src.Id));
        // This reverses the direction used for outgoing events: the event's ConnectorTestCaseId
        // becomes the command Id and its Id becomes TmEntityId.
        CreateMap<TestManagement.Abstractions.Events.TestCaseCreated, UpdateTmEntityId>().ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.ConnectorTestCaseId)).ForMember(dst => dst.TmEntityId, opts => opts.MapFrom(src => src.Id));
        CreateMap<UpdateTmEntityId, AzureDevOpsTestCaseEntity>();
        CreateMap<TestManagement.Abstractions.Events.TestCaseDeleted, DeleteConnectorEntity>().ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.ConnectorTestCaseId.Value));
        // The event's Id identifies the Test Management test case whose automation details are
        // updated.
        CreateMap<TestManagement.Abstractions.Events.TestCaseUpdated, UpdateAutomationDetails>().ForMember(dst => dst.TmTestCaseId, opts => opts.MapFrom(src => src.Id));
        CreateMap<AzureDevOpsTestCaseDto, AzureDevOpsTestCaseEntity>();
    }
}
