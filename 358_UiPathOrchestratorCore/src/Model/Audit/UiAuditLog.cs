using System;
using System.Collections.Generic;
using Abp.Domain.Entities;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Audit
{
    /// <summary>
    /// An audit entry: one audited action, its call's details, and the entities it changed.
    /// </summary>
    public class UiAuditLog : Entity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public long? UserId { get; set; }

        public UiUser User { get; set; }

        public string ServiceName { get; set; }

        public string MethodName { get; set; }

        public string Parameters { get; set; }

        public DateTime ExecutionTime { get; set; }

        public int ExecutionDuration { get; set; }

        public string ClientIpAddress { get; set; }

        public string ClientName { get; set; }

        public string BrowserInfo { get; set; }

        public string Exception { get; set; }

        public long? ImpersonatorUserId { get; set; }

        public int? ImpersonatorTenantId { get; set; }

        public string CustomData { get; set; }

        public AuditAction Action { get; set; }

        public AuditComponent Component { get; set; }

        public string DisplayName { get; set; }

        public AuditVersion Version { get; set; }

        public long? EntityId { get; set; }

        /// <summary>
        /// Shown to every tenant created before it was written, not only to its own.
        /// </summary>
        public bool IsGlobal { get; set; }

        public ICollection<UiAuditLogEntity> Entities { get; set; }

        /// <summary>
        /// The row of the auditor's info; an info without an id yet gives id 0 (a new row).
        /// </summary>
        public static UiAuditLog CreateFromAuditorInfo(AuditorInfo info)
        {
            return new UiAuditLog
            {
                Id = info.Id ?? 0,
                TenantId = info.TenantId,
                UserId = info.UserId,
                ServiceName = info.ServiceName,
                MethodName = info.MethodName,
                Parameters = info.Parameters,
                ExecutionTime = info.ExecutionTime,
                ExecutionDuration = info.ExecutionDuration,
                ClientIpAddress = info.ClientIpAddress,
                ClientName = info.ClientName,
                BrowserInfo = info.BrowserInfo,
                Exception = info.Exception?.ToString(),
                ImpersonatorUserId = info.ImpersonatorUserId,
                ImpersonatorTenantId = info.ImpersonatorTenantId,
                CustomData = info.CustomData,
                Action = info.Action,
                Component = info.Component,
                DisplayName = info.DisplayName,
                Version = info.Version,
                EntityId = info.EntityId,
                IsGlobal = info.IsGloballyVisible,
            };
        }
    }
}
