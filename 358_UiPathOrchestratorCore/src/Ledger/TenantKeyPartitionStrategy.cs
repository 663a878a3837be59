/*
 * Groups ledger messages into partitions keyed by each message entity's tenant key as a string, so
 * a tenant's messages share a partition; the component id is ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;

namespace UiPath.Orchestrator.Core.Ledger;

public class TenantKeyPartitionStrategy : IPartitionKeyStrategy
{
    public ILookup<string, LedgerMessage> BuildPartitions(IEnumerable<LedgerMessage> messages, string componentId)
    {
        return messages
            .ToLookup(x => x.Entity.TenantKey.ToString());
    }
}
