using System;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Machine
{
    /// <summary>
    /// A machine (or machine template) that robots run on.
    /// </summary>
    public class UiMachine : FullAuditedEntity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The key that a host gives to connect as this machine.
        /// </summary>
        public string LicenseKey { get; set; }

        public global::UiPath.Orchestrator.DataContracts.MachineType Type { get; set; }

        /// <summary>
        /// The key of the cloud pool that hosts the machine's robots, for a cloud machine template.
        /// </summary>
        public Guid? ExternalPoolKey { get; set; }
    }
}
