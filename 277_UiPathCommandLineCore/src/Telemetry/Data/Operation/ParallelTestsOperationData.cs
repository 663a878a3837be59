/*
 * Payload for a parallel test run: folder hash, whether a test configuration file was supplied,
 * and the report type as plain text.
 */
namespace UiPath.CommandLine.Core.Telemetry.Data.Operation
{
    public class ParallelTestsOperationData : OrchestratorData
    {
        public string OrchestratorFolderHash { get; set; }
        public bool TestConfigurationFilePathIsSet { get; set; }
        public string TestReportType { get; set; }

        public ParallelTestsOperationData(string key) : base(key)
        {
        }
    }
}
