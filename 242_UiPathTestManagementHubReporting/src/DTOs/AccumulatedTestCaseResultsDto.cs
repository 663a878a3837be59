/*
 * Running totals, all starting at zero, that InsightsRequestContext increments: one per result
 * (Passed, Failed, NoResult) and one per execution type (Manual, Automated).
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class AccumulatedTestCaseResultsDto
{
    public int Passed { get; set; } = 0;

    public int Failed { get; set; } = 0;

    public int NoResult { get; set; } = 0;

    public int Manual { get; set; } = 0;

    public int Automated { get; set; } = 0;
}
