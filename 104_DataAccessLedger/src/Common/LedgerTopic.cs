/*
 * A topic name, which BuildTopicsQuery quotes into SQL, and an entity type.
 */
namespace DataAccess.Ledger.Common
{
    public class LedgerTopic
    {
        public string TopicName { get; set; }
        public string EntityType { get; set; }
    }
}
