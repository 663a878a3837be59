/*
 * Computes, once in the constructor, the display strings for one schema element. Table elements
 * get their column's cells cut to first lines, joined, and a header with column and row counts.
 * Other elements use the first line of their own raw value. Error elements get their error message
 * as the tooltip.
 */
using UiPath.ClipboardAI.Properties;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.ViewModels;

internal class SchemaColumnViewModel
{
    public SchemaColumnViewModel(ISchemaElement element)
    {
        // A null element leaves every property at its default.
        if (element == null)
        {
            return;
        }

        var hasEllipsis = false;

        Element = element;

        if (element.TryGetTable(out var table))
        {
            TableIdentifier = table.Key;
            var columnElements = table.GetColumnElements(element.Key);
            var rowsNo = table?.GetRowCount() ?? 0;
            var columnsNo = table?.GetColumns().Count() ?? 0;

            Values = columnElements
                .Select(e =>
                {
                    // Each cell is cut to its first line with an ellipsis, and hasEllipsis becomes
                    // true if any cell was shortened.
                    var textInfo = e?.RawValue.GetFirstLine(putEllipsis: true, replaceNewline: true);
                    hasEllipsis |= textInfo?.HasEllipsis ?? false;
                    return textInfo?.Text;
                })
                .ToArray();

            AllValuesEmpty = Values.All(v => v.IsNullOrEmpty());
            JoinedValues = string.Join("; ", Values);
            // For cells "a" and "b" the result is "[a; b]", while a single cell "a" stays "a".
            if (Values.Length > 1)
            {
                JoinedValues = "[" + JoinedValues + "]";
            }

            ToolTipJoinedValues = JoinedValues;
            RowsNo = rowsNo;
            ColumnsNo = columnsNo;
            // A table whose key is exactly "Table" gets no name suffix in the header.
            var namePart = TableIdentifier == "Table" ? string.Empty : $": {TableIdentifier}";
            Header =
                $"{UiPath_ClipboardAI.Table}{namePart} ({ColumnsNo} {UiPath_ClipboardAI.Columns}, {RowsNo} {UiPath_ClipboardAI.Rows})";
        }
        else
        {
            ToolTipJoinedValues = Element.RawValue;
            var textInfo = ToolTipJoinedValues.GetFirstLine(putEllipsis: true, replaceNewline: true);
            hasEllipsis = textInfo.HasEllipsis;
            JoinedValues = textInfo.Text;
            AllValuesEmpty = JoinedValues.IsNullOrEmpty();
        }

        if (Element.HasError)
        {
            // For error elements the tooltip shows the error message in place of the values
            // computed above.
            ToolTipJoinedValues = Element.ErrorMessage;
        }

        // Value always comes from the element's own raw value, while ValueHasEllipsis comes from
        // the column cells for table elements.
        var text = Element.RawValue.GetFirstLine(putEllipsis: true, replaceNewline: true);
        Value = text.Text;
        ValueHasEllipsis = hasEllipsis;
    }

    private ISchemaElement Element { get; }
    public string Header { get; }
    public string Value { get; }
    public string JoinedValues { get; }
    public string ToolTipJoinedValues { get; }
    public bool ValueHasEllipsis { get; }
    public string[] Values { get; }
    public bool AllValuesEmpty { get; }
    public int RowsNo { get; }
    public int ColumnsNo { get; }
    public string TableIdentifier { get; }
}
