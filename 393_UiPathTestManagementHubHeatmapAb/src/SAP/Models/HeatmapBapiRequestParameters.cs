/*
 * BAPI input shape for SapCo2 with no parameters of its own.
 */
using SapCo2.Abstraction;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class HeatmapBapiRequestParameters : IBapiInput
{


}
