using System;
using Abp.Domain.Entities;
using UiPath.Orchestrator.Analytics.Core.Enums;

namespace UiPath.Orchestrator.Analytics.Core.Model
{
    /// <summary>
    /// How far a tenant's events of one kind have been ingested (tenant 0 is the host's marker).
    /// </summary>
    public class UiIngestionMarker : Entity<long>
    {
        public IngestionEventType IngestionEventType { get; set; }

        public long TenantId { get; set; }

        public long Value { get; set; }

        public long PerTenantValue { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime ModificationTime { get; set; }
    }
}
