/*
 * Maps robot log records between the stored entity, the local DTO and a Studio create command, and
 * converts the local DTO to and from the Orchestrator log DTO.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class RobotLogsProfile : Profile
{
    public RobotLogsProfile()
    {
        CreateMap<RobotLogsEntity, RobotLogsDto>();

        CreateMap<CreateRobotLogFromStudio, RobotLogsEntity>();
        CreateMap<RobotLogsDto, Orchestrator.Abstractions.DTOs.RobotLogDto>();
        
        CreateMap<Orchestrator.Abstractions.DTOs.RobotLogDto, RobotLogsDto>();
    }
}
