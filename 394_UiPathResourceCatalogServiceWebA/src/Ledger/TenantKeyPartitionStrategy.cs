/*
 * Groups ledger messages by the text of their tenant key so each tenant forms one partition;
 * messages without a tenant key share the null-key group.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;

namespace UiPath.ResourceCatalogService.Web.Api.Ledger
{
    public class TenantKeyPartitionStrategy : IPartitionKeyStrategy
    {
        public ILookup<string, LedgerMessage> BuildPartitions(IEnumerable<LedgerMessage> messages, string componentId)
        {
            return messages.ToLookup(x => x.Entity.TenantKey?.ToString());
        }
    }
}
