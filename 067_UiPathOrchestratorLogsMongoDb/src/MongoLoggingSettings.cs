/*
 * Holds the Mongo connection string, database and collection names for robot logs, plus the flag
 * that turns this reader on.
 */
namespace UiPath.Orchestrator.Logs.MongoDb
{
    public class MongoLoggingSettings
    {
        public bool LogRobotLogs { get; set; }

        public string ConnectionString { get; set; }

        public string DatabaseName { get; set; }

        public string CollectionName { get; set; }
    }
}
