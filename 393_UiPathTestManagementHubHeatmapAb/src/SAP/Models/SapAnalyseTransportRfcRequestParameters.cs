/*
 * Transport analysis RFC input: the GET_TRANSPORTS table, with one TransportNumbersRequestTable
 * row per transport, and a SEND_IMPACTED_USERS value sent as a string, empty by default.
 */
using SapCo2.Abstraction;
using SapCo2.Abstraction.Attributes;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class SapAnalyseTransportRfcRequestParameters : IRfcInput
{
    [RfcEntityProperty("GET_TRANSPORTS")]
    public TransportNumbersRequestTable[] TransportNumbers { get; set; } = Array.Empty<TransportNumbersRequestTable>();
    
    [RfcEntityProperty("SEND_IMPACTED_USERS")]
    public string SendImpactedUsers { get; set; } = string.Empty;
}
