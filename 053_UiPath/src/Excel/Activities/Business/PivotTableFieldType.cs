/*
 * Where a field goes in a pivot table: the row area, the column area, the filter area or the
 * values area.
 */
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    /// Each value has a localized label. Row is 0, so it is the default.
    /// </summary>
    public enum PivotTableFieldType
    {
        [LocalizedDisplayName(nameof(Resources.PivotTableFieldTypeRowLabel))]
        Row,
        [LocalizedDisplayName(nameof(Resources.PivotTableFieldTypeColumnLabel))]
        Column,
        [LocalizedDisplayName(nameof(Resources.PivotTableFieldTypeFilterLabel))]
        Filter,
        [LocalizedDisplayName(nameof(Resources.PivotTableFieldTypeValueLabel))]
        Value,
    }
}
