/*
 * Maps the maintenance session entity to its DTO and copies the drain, suspend and end commands
 * onto the session entity by matching property names.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping
{
    public class MaintenanceProfile : Profile
    {
        public MaintenanceProfile()
        {
            CreateMap<MaintenanceSessionEntity, MaintenanceDto>();

            CreateMap<MaintenanceDrain, MaintenanceSessionEntity>();
            CreateMap<MaintenanceSuspend, MaintenanceSessionEntity>();
            CreateMap<MaintenanceEnd, MaintenanceSessionEntity>();
            // The end command also produces the MaintenanceEnding event.
            CreateMap<MaintenanceEnd, MaintenanceEnding>();
        }
    }
}
