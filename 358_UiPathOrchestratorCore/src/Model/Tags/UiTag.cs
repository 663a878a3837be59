using System;
using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Tags
{
    /// <summary>
    /// A tag of the resource catalog as a tenant of the orchestrator holds it, by the catalog's key.
    /// </summary>
    public class UiTag : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public Guid Key { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Value { get; set; }
    }
}
