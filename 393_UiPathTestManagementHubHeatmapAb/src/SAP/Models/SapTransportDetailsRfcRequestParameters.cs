/*
 * Transport detail RFC input with start and end dates as strings, so the DateTime bounds of
 * SapTransportDetailsQueryRequestDto must be formatted as text first.
 */
using SapCo2.Abstraction;
using SapCo2.Abstraction.Attributes;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class SapTransportDetailsRfcRequestParameters :IRfcInput
{
    [RfcEntityProperty("START_DATE")]
    public string StartDate { get; set; } = string.Empty;

    [RfcEntityProperty("END_DATE")]
    public string EndDate { get; set; } = string.Empty;
}
