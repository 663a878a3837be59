/*
 * Shared reporting constants: an underscore-separated timestamp pattern, and a map from insights
 * report type to its JSON file-name template.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;

namespace UiPath.TestManagementHub.Reporting
{
    public static class Constants
    {
        public const string DateTimeFormat = "yyyy_MM_dd_HH_mm_ss";

        public const string InsightsReportFileExtension = ".json";

        /// <summary>
        /// Only one report type has an entry, and its {0} placeholder is left for a later string
        /// formatting call.
        /// </summary>
        public static readonly IReadOnlyDictionary<InsightsReportType, string> InsightsReportFileNameMap = new Dictionary<InsightsReportType, string>
        {
            { InsightsReportType.TestResultsFailedTestsReport, "Test-Results-Failed-Tests-Report-{0}" + InsightsReportFileExtension }
        };
    }
}
