using System.Collections.Generic;
using TelemetryClient.Contracts.Model;

namespace UiPath.ContactCenter.Shared.Telemetry
{
    /// <summary>
    /// The operation that an activity reports: its package version, the workflow instance and how
    /// the run ended.
    /// </summary>
    public class CustomTelemetryOperation : TelemetryOperation
    {
        public CustomTelemetryOperation(string name, string container) : base(name, container)
        {
        }

        public string PackageVersion { get; set; }
        public string WorkflowInstanceId { get; set; }
        public string Result { get; set; }
        public bool RealtimeForms { get; set; }
        public Dictionary<string, string> CustomFields { get; set; }
    }
}
