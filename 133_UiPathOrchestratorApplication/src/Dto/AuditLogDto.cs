using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto
{
    /// <summary>
    /// An audited action as it is listed and exported: the call, who made it, the entities it
    /// changed and its sentence (OperationText).
    /// </summary>
    public class AuditLogDto : EntityDto<long>
    {
        public string ServiceName { get; set; }

        public string MethodName { get; set; }

        public string Parameters { get; set; }

        public DateTime ExecutionTime { get; set; }

        public int ExecutionDuration { get; set; }

        public long? UserId { get; set; }

        public string UserName { get; set; }

        public AuditAction Action { get; set; }

        public AuditComponent Component { get; set; }

        public string DisplayName { get; set; }

        public long? EntityId { get; set; }

        public string OperationText { get; set; }

        public List<AuditLogEntityDto> Entities { get; set; } = new List<AuditLogEntityDto>();
    }

    /// <summary>
    /// An entity changed by an audited action, with its changed values as JSON (CustomData).
    /// </summary>
    public class AuditLogEntityDto : EntityDto<long>
    {
        public string EntityName { get; set; }

        public long? EntityId { get; set; }

        public string CustomData { get; set; }

        public AuditAction Action { get; set; }

        public long? AuditLogId { get; set; }
    }
}
