/*
 * Transport detail RFC output: the TRANSPORT_DETAILS rows, an empty array until SapCo2 fills it.
 */
using SapCo2.Abstraction;
using SapCo2.Abstraction.Attributes;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class SapTransportDetailsRfcOutputParameter: IRfcOutput
{
    [RfcEntityProperty("TRANSPORT_DETAILS")]
    public SapTransportDetailsRfcOutputDirectory[] TransportDetails { get; set; } = Array.Empty<SapTransportDetailsRfcOutputDirectory>();


}
