/*
 * Maps an incoming ServiceNow webhook DTO onto delete, create or update entity commands by
 * matching member names, and lets an update command be turned into a create command.
 */
using AutoMapper;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Mapping
{
    public class ServiceNowEntityProfile : Profile
    {
        public ServiceNowEntityProfile()
        {
            CreateMap<ServiceNowWebHookDto, DeleteEntity>();
            CreateMap<ServiceNowWebHookDto, CreateEntity>();
            CreateMap<ServiceNowWebHookDto, UpdateEntity>();
            CreateMap<UpdateEntity, CreateEntity>();
        }
    }
}
