using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Services;

internal partial class RowLevelOptionsProvider
{
    /// <summary>
    /// One column of the current row, as a cell value: labelled by its header name, or by its letter when it
    /// has none, and written as the translator writes that column.
    /// </summary>
    private ExcelAutoCompleteOption GetRowLevelAutoCompleteOption(ExcelNamedItem item)
    {
        var column = item.Name ?? item.Address;
        return new ExcelAutoCompleteOption
        {
            Label = string.IsNullOrWhiteSpace(item.Name)
                ? string.Format(UiPath_Excel_Activities_Design.AutoCompleteDefaultColumnName, column)
                : column,
            ExpressionType = typeof(ExcelValue),
            RefType = typeof(ExcelValue),
            Expression = Translator.ToExpression(item, false),
            IconBrushUri = ExcelIconsMapper.GetIconFor(item, true),
        };
    }
}
