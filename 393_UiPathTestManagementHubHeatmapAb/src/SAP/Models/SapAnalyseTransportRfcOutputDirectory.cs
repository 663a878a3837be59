/*
 * One row of the TCODES_IMPACTED table: a transport number with a transaction code and its
 * description, mapped by RFC names that equal the RfcEntityConstants values.
 */
using System.ComponentModel.DataAnnotations.Schema;
using SapCo2.Abstraction.Attributes;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class SapAnalyseTransportRfcOutputDirectory
{
    [RfcEntityProperty("TRANSPORT_NUMBER", Description = "TRANSPORT_NUMBER")]
    public string TransportNumber { get; set; } = string.Empty;

    [RfcEntityProperty("TCODE", Description = "TCODE")]
    public string TCode { get; set; } = string.Empty;

    [RfcEntityProperty("TCODE_DESC", Description = "TCODE_DESC")]
    public string TCodeDesc { get; set; } = string.Empty;

}
