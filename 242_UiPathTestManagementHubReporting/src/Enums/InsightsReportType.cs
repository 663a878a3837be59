/*
 * Report types, stored as 16-bit integers. The only defined kind is the failed-tests report, with
 * value 1.
 */
using System;

namespace UiPath.TestManagementHub.Reporting.Abstractions.Enums;

public enum InsightsReportType : Int16
{
    TestResultsFailedTestsReport = 1, 
}
