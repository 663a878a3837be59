using System;
using Abp.Application.Services.Dto;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Logging
{
    /// <summary>
    /// A robot log entry as a row of a logs export.
    /// </summary>
    public class LogReportableDto : EntityDto<long>
    {
        public LogLevel Level { get; set; }

        public string WindowsIdentity { get; set; }

        public string ProcessName { get; set; }

        public DateTime TimeStamp { get; set; }

        public string Message { get; set; }

        public string RobotName { get; set; }

        public string HostMachineName { get; set; }
    }
}
