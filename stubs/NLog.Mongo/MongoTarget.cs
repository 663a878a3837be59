// Stand-in for the NLog MongoDB target (NLog.Mongo, not served here): the settings that name where
// the target keeps its log documents, which part 067 reads to query them back.
using NLog.Targets;

namespace NLog.Mongo
{
    [Target("Mongo")]
    public class MongoTarget : Target
    {
        public string ConnectionString { get; set; }

        public string DatabaseName { get; set; }

        public string CollectionName { get; set; }
    }
}
