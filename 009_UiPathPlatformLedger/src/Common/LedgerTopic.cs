/*
 * A topic given by name and entity type. BuildTopicsQuery reads only the name.
 */
namespace UiPath.Platform.Ledger.Common
{
    public class LedgerTopic
    {
        public string TopicName { get; set; }
        public string EntityType { get; set; }
    }
}
