using System;
using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Encryption
{
    /// <summary>
    /// A tenant's encryption key kept in the database: its key identifier and the key data,
    /// protected under the host's key.
    /// </summary>
    public class UiEncryptionKey : Entity<Guid>
    {
        public int TenantId { get; set; }

        public string KeyId { get; set; }

        public string KeyData { get; set; }

        public DateTime CreationTime { get; set; }
    }
}
