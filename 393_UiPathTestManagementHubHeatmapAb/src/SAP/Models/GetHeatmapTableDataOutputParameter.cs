/*
 * Table type marker for SapCo2 through ISapTable, with no columns.
 */
using SapCo2.Abstraction;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;

public class GetHeatmapTableDataOutputParameter : ISapTable
{

}
