/*
 * A data-move request that adds a storage SAS string, a compatibility checksum and peer key-value
 * properties to the base request fields.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

public class TenantMigrationDataMoveRequest : TenantMigrationRequest
{
    public string IntermediaryStorageSAS { get; set; }

    public string CompatibilityChecksum { get; set; }

    public Dictionary<string, string> PeerProperties { get; set; }
}
