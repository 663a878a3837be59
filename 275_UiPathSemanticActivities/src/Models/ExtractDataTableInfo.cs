/*
 * Detection data carrying a DataTable, null until set.
 */
using System.Data;

namespace UiPath.Semantic.Activities.Models;

internal class ExtractDataTableInfo : IDetectionData
{
    public DataTable DataTable { get; set; }
}
