/*
 * Computes row-level autocomplete options for current-row handles: an optional current-index
 * option when in a loop, followed by one option per column of the item the expression translates
 * to. Column items come from a pivot table's address range, from a table's fields, or from a
 * range's or sheet's first row or column count, depending on whether the context says the data has
 * headers. ComputeOptions is an iterator, so the workbook is read only as the caller enumerates
 * the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services.Helpers;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities.Design.Extensions;

namespace UiPath.Excel.Activities.Design.Services;

internal partial class RowLevelOptionsProvider : BaseOptionsProvider
{
    public RowLevelOptionsProvider(IExcelExpressionTranslator translator)
        : base(translator)
    { }

    public override bool ShouldApply(Type autocompleteType, Dictionary<string, object> context) =>
        typeof(ICurrentRowQuickHandle).IsAssignableFrom(autocompleteType);

    public override IEnumerable<ExcelAutoCompleteOption> ComputeOptions(
        ISimpleWorkbookFile workbook, UiPathExpression tokenizedExpression,
        Dictionary<string, object> context, int maxDepth, string memberName, object[] memberNameArguments)
    {
        // The index option is yielded before the expression is translated, so it still appears
        // when translation returns null.
        var indexOption = GetCurrentRowIndexOptionIfSupported(context);
        if (indexOption != null)
        {
            yield return indexOption;
        }

        var item = Translator.FromExpression(tokenizedExpression);
        if (item == null)
            yield break;
        var hasHeaders = ExcelOptionsHelpers.HasHeaders(context);

        IEnumerable<ExcelNamedItem> names;
        switch (item.Type)
        {
            case ExcelNamedItemType.PivotTable:
                var parent = workbook.GetPivotTableInfo(item.Name, item.Sheet);
                // This is null when the range lookup finds nothing, and then an ArgumentException
                // naming the address and sheet is thrown. Because this is an iterator, the
                // exception surfaces during enumeration, after any index option has been yielded.
                int? start = workbook.GetRange(parent.Sheet, parent.Address)?.FirstAddressColumnIndex;

                if (start == null)
                    throw new ArgumentException(string.Format(UiPath_Excel_Activities_Design.RangeNotFoundFormat, parent.Address, parent.Sheet), "parentItem");
                var startingColumn = start.GetValueOrDefault();
                var columnCount = workbook.GetRangeNumberOfColumns(parent.Sheet, parent.Address);
                names = CreateColumnIndexItems(startingColumn, columnCount);
                break;
            case ExcelNamedItemType.Table:
                names = workbook.NamedItems.GetTableFields(item.Name);
                break;
            case ExcelNamedItemType.RangeAddress:
                // Without headers, columns are generated from the column count; with headers, row
                // 1 of the range supplies the column names.
                if (!hasHeaders)
                {
                    var columns = workbook.GetRangeNumberOfColumns(item.Sheet, item.Address);
                    names = CreateRangeColumnItems(workbook, columns, item);
                    break;
                }

                names = workbook.NamedItems.ReadRangeRow(item.Sheet, item.Address, 1)
                    .Select(x =>
                    {
                        //set the item type so the autocomplete knows what was matched
                        x.Type = ExcelNamedItemType.ColumnName;
                        return x;
                    });
                break;
            case ExcelNamedItemType.Sheet:
                if (!hasHeaders)
                {
                    var columns = workbook.GetRangeNumberOfColumns(item.Name, string.Empty);
                    names = CreateSheetColumnItems(columns, item);
                    break;
                }

                names = workbook.NamedItems.ReadFirstRow(item.Sheet)
                    .Select(x =>
                    {
                        //set the item type so the autocomplete knows what was matched
                        x.Type = ExcelNamedItemType.ColumnName;
                        return x;
                    });
                break;
            // Any other item type gives no column options, leaving only the optional index option.
            default:
                names = new List<ExcelNamedItem>();
                break;
        }

        foreach (var option in names.Select(item => GetRowLevelAutoCompleteOption(item)))
        {
            yield return option;
        }
    }

    private static ExcelAutoCompleteOption GetCurrentRowIndexOptionIfSupported(Dictionary<string, object> context)
    {
        // The option needs both a loop and an argument target, and it uses ExcelForEachRowX's
        // index variable. Otherwise null is returned, and ComputeOptions skips it.
        if (context.IsLoop() && context.TargetPropertyIsInArgument())
        {
            return new ExcelAutoCompleteOption
            {
                Label = UiPath_Excel_Activities_Design.ExcelRow_CurrentIndex,
                ExpressionType = typeof(int),
                Expression = ExcelForEachRowX.IndexVariableName,
                IconBrushUri = ExcelIconsMapper.GetUriForIcon("CurrentIndexIcon"),
                IsAbsolute = true
            };
        }

        return null;
    }

    /// <summary>
    /// Offsets start at 0 from the range's first column. For example, with rangeStartingCol 3 and a
    /// bound count of 2, items with Index 0 and 1 get addresses converted from column indexes 3 and
    /// 4, while Index keeps the offset. The count passes through GetBoundColumnNumber before the
    /// range is built.
    /// </summary>
    private static IEnumerable<ExcelNamedItem> CreateColumnIndexItems(int rangeStartingCol, int columnCount) =>
        Enumerable.Range(0, GetBoundColumnNumber(columnCount))
            .Select(idx => new ExcelNamedItem
            {
                Name = null,
                Index = idx,
                Sheet = null,
                Type = ExcelNamedItemType.ColumnIndex,
                Address = ExcelUtilities.ConvertColumnIndexToColumnLetter(idx + rangeStartingCol)
            });
}
