/*
 * Payload for an analyze operation that adds analyzer settings and project identifiers to the
 * inherited Orchestrator fields; the key is passed unchanged to the base.
 */
using System.Collections.Generic;

namespace UiPath.CommandLine.Core.Telemetry.Data.Operation
{
    public class AnalyzeOperationData : OrchestratorData
    {
        public string AnalyzerTraceLevel { get; set; }
        public IEnumerable<string> ProjectNamesHashes { get; set; }
        public IEnumerable<string> ProjectIds { get; set; }
        public bool StopOnRunViolation { get; set; }
        public bool TreatWarningsAsErrors { get; set; }
        /// <summary>
        /// Records only whether a result file path was given, not the path itself.
        /// </summary>
        public bool ResultFilePathIsSet { get; set; }
        public string IgnoredRules { get; set; }

        public AnalyzeOperationData(string key) : base(key)
        {
        }
    }
}
