/*
 * BAPI output shape for SapCo2 that holds only the BAPI return structure.
 */
using SapCo2.Abstraction;
using SapCo2.Abstraction.Model;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class GetHeatmapBapiOutputParameter : IBapiOutput
{
    public BapiReturnParameter BapiReturn { get; set; }
}
