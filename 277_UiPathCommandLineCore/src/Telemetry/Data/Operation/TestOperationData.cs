/*
 * Payload for a test operation that records whether a test set or project path was given, several
 * hash strings and a timeout, over the inherited Orchestrator fields.
 */
namespace UiPath.CommandLine.Core.Telemetry.Data.Operation
{
    internal class TestOperationData : OrchestratorData
    {
        public bool TestSetIsSet { get; set; }
        public bool ProjectPathIsSet { get; set; }
        public string InputParamsHash { get; set; }
        public string OrchestratorFolderHash { get; set; }
        public string TestReportDestinationHash { get; set; }
        public long Timeout { get; set; }

        public TestOperationData(string key) : base(key)
        {
        }
    }
}
