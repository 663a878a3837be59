using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Common.Configurations
{
    /// <summary>
    /// Which telemetry processors run, and the thresholds and filters each one is given.
    /// </summary>
    [Serializable]
    public class TelemetryProcessorSettings
    {
        public AppInsightsProcessors AppInsightsProcessors { get; set; }
        public TimeSpan? RequestDurationMSecs { get; set; }
        public string[] ExcludedRequestUris { get; set; } = Array.Empty<string>();
        public bool BlockRequestsWithoutResponseCode { get; set; }
        public string[] ExcludedRequestTypes { get; set; }
        public bool BlockMarkupFileRequests { get; set; }
        public string[] MarkupFileExtensions { get; set; }
        public bool AddRequestSeverityIfMissing { get; set; }
        public Severity DefaultRequestSeverity { get; set; }
        public TimeSpan? SqlDependencyDurationMSecs { get; set; }
        public double DependencyDurationMSecs { get; set; }
        public string[] DependencyExcludedTypes { get; set; }
        public Dictionary<string, uint> DependencyDurationByTypesMSecs { get; set; }
        public string[] ExcludedTraces { get; set; }
        public string MaskTextRegularExpression { get; set; }
    }
}
