using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Robots
{
    /// <summary>
    /// A robot, its machine and the environments it belongs to.
    /// </summary>
    public class RobotDto : EntityDto<long>
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public long? MachineId { get; set; }
        public Guid? MachineKey { get; set; }
        public string MachineName { get; set; }
        public string Description { get; set; }
        public string Username { get; set; }
        public long? UserId { get; set; }
        public bool IsExternalLicensed { get; set; }
        public RobotType Type { get; set; }
        public RobotHostingType HostingType { get; set; }
        public IEnumerable<EnvironmentDto> Environments { get; set; }
        public DynamicPropertiesDto ExecutionSettings { get; set; }
    }
}
