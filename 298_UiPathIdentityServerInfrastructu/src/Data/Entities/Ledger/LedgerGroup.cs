/*
 * Ledger record of a group, with its partition's integer and global identifiers.
 */
using System;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities.Ledger;

public class LedgerGroup : LedgerMessageEntity<Guid>
{
    public Guid GroupId { get; set; }

    public int PartitionId { get; set; }

    public Guid PartitionGlobalId { get; set; }
}
