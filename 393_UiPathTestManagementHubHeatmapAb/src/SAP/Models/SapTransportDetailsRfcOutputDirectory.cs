/*
 * One row of the TRANSPORT_DETAILS table: ten string columns mapped by RFC name, each Description
 * repeating that name.
 */
using SapCo2.Abstraction.Attributes;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class SapTransportDetailsRfcOutputDirectory
{
    /// <summary>
    /// SapTransportDetailsResponseDto uses the same ten property names as this class, so a copy can
    /// go field by field.
    /// </summary>
    [RfcEntityProperty("TRKORR", Description = "TRKORR")]
    public string Trkorr { get; set; } = string.Empty;

    [RfcEntityProperty("TRFUNCTION", Description = "TRFUNCTION")]
    public string TRFunction { get; set; } = string.Empty;

    [RfcEntityProperty("TRSTATUS", Description = "TRSTATUS")]
    public string TRStatus { get; set; } = string.Empty;

    [RfcEntityProperty("TARSYSTEM", Description = "TARSYSTEM")]
    public string TarSystem { get; set; } = string.Empty;

    [RfcEntityProperty("KORRDEV", Description = "KORRDEV")]
    public string KorrDev { get; set; } = string.Empty;

    [RfcEntityProperty("AS4USER", Description = "AS4USER")]
    public string As4User { get; set; } = string.Empty;
    
    /// <summary>
    /// AS4DATE and AS4TIME arrive as separate text values; this class neither joins nor parses
    /// them.
    /// </summary>
    [RfcEntityProperty("AS4DATE", Description = "AS4DATE")]
    public string As4Date { get; set; } = string.Empty;

    [RfcEntityProperty("AS4TIME", Description = "AS4TIME")]
    public string As4Time { get; set; } = string.Empty;

    [RfcEntityProperty("STRKORR", Description = "STRKORR")]
    public string StrKorr { get; set; } = String.Empty;

    [RfcEntityProperty("AS4TEXT", Description = "AS4TEXT")]
    public string As4Text { get; set; } = string.Empty;
}
