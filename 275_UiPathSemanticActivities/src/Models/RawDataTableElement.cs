/*
 * Raw element for one data table cell, holding the column name and the cell text, with the default
 * element type and an empty area.
 */
using System.Drawing;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models;

internal class RawDataTableElement : RawElement, IRawDataTableElement
{
    public RawDataTableElement(string columnName, string text)
    {
        ColumnName = columnName;
        Text = text;
        ElementType = default(UIElementType);
        Area = Rectangle.Empty;
    }

    public string ColumnName { get; }
}
