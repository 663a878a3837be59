/*
 * Builds autocomplete options for pivot-table filter columns. When the tokenized expression
 * translates to a pivot table, it reads that table's fields from the workbook and turns each field
 * into a column-name expression built in the project's expression language. An expression that
 * does not translate, or that translates to anything other than a pivot table, yields no options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities.Design.Extensions;

namespace UiPath.Excel.Activities.Design.Services;

internal class PivotTableFilterColumnOptionsProvider : BaseOptionsProvider
{
    public PivotTableFilterColumnOptionsProvider(IExcelExpressionTranslator translator)
        : base(translator)
    { }

    public override bool ShouldApply(Type autocompleteType, Dictionary<string, object> context)
    {
        return autocompleteType == typeof(ExcelPivotTableFilterColumnDummyType); // This type is used by the autocomplete so the service recognises this setting
    }

    public override IEnumerable<ExcelAutoCompleteOption> ComputeOptions(ISimpleWorkbookFile workbook,
        UiPathExpression tokenizedExpression, Dictionary<string, object> context, int maxDepth, string memberName, object[] memberNameArguments)
    {
        var parentItem = Translator.FromExpression(tokenizedExpression);
        if (parentItem == null)
            return Enumerable.Empty<ExcelAutoCompleteOption>();

        if (parentItem.Type != ExcelNamedItemType.PivotTable)
            return Enumerable.Empty<ExcelAutoCompleteOption>();

        return ComputeColumnNames(workbook, parentItem)
            .Select(i =>
            {
                // ComputeColumnNames sets Name on every item it makes, so Name is normally used
                // here. The label keeps the full field text, suffix included, while the expression
                // is built from the stripped name.
                var name = i.Name ?? i.Address;
                // A new builder is created for each field and reset after building, so no state
                // carries over from one field to the next.
                string filterArgumentValue = ExcelBuilderFactory.Create(Translator.ExpressionLanguage).ColumnName(name).BuildAndReset();
                return new ExcelAutoCompleteOption
                {
                    Label = i.NameExpr,
                    ExpressionType = typeof(string),
                    Expression = filterArgumentValue,
                    IconBrushUri = ExcelIconsMapper.GetIconFor(i, true)
                };
            });
    }


    private static IEnumerable<ExcelNamedItem> ComputeColumnNames(ISimpleWorkbookFile workbook, ExcelNamedItem item)
    {
        // The named item is first mapped to the pivot table's own info, and the fields are then
        // read using that info's sheet and name rather than the item's.
        var pivotTableInfo = workbook.GetPivotTableInfo(item.Name, item.Sheet);
        return workbook.GetPivotTableFields(pivotTableInfo.Sheet, pivotTableInfo.Name)
            .Select(c => new ExcelNamedItem
            {
                NameExpr = c,
                // The field name without the area suffix that GetPivotTableFields adds, e.g. " [Filter]".
                Name = c.LastIndexOf(" [") is var areaStart and > 0 ? c.Substring(0, areaStart) : c,
                Type = ExcelNamedItemType.ColumnName
            });
    }
}
