/*
 * Transport analysis RFC output: the TCODES_IMPACTED rows, starting as an empty array so an
 * unfilled result has zero rows.
 */
using SapCo2.Abstraction;
using SapCo2.Abstraction.Attributes;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class SapAnalyseTransportRfcOutputParameter : IRfcOutput
{
    [RfcEntityProperty("TCODES_IMPACTED")]
    public SapAnalyseTransportRfcOutputDirectory[] TCodesImpacted { get; set; } = Array.Empty<SapAnalyseTransportRfcOutputDirectory>();

}
