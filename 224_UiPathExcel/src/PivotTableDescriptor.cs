/*
 * Describes a pivot table to build: its values mode and row layout, plus the fields placed in the
 * row, column, filter and value areas. The four lists start empty and are get-only, so callers add
 * fields rather than replacing lists.
 */
using System.Collections.Generic;

namespace UiPath.Excel
{
    public class PivotTableDescriptor
    {
        public PivotTableValuesMode ValuesMode { get; set; }

        public PivotTableLayoutRowType LayoutRowType { get; set; }

        public List<RowPivotTableFieldDescription> Rows { get; } = new List<RowPivotTableFieldDescription>();

        public List<ColumnPivotTableFieldDescription> Columns { get; } = new List<ColumnPivotTableFieldDescription>();

        public List<FilterPivotTableFieldDescription> Filters { get; } = new List<FilterPivotTableFieldDescription>();

        public List<ValuePivotTableFieldDescription> Values { get; } = new List<ValuePivotTableFieldDescription>();
    }
}
