/*
 * One row of the GET_TRANSPORTS input table, holding a single transport number.
 */
using SapCo2.Abstraction.Attributes;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class TransportNumbersRequestTable
{
    [RfcEntityProperty("TRANSPORT_NUMBER")]
    public string TransportNumber { get; set; } = string.Empty;
}
