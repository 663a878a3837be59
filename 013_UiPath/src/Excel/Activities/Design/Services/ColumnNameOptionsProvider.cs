/*
 * Builds column name autocomplete options for the column header placeholder type. ComputeOptions
 * translates the typed expression into a named workbook item. ComputeColumnNames then lists that
 * item's columns according to its type and to whether the context says the data has headers. Each
 * column is turned into a column name expression in the translator's expression language.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Helpers;
using UiPath.Excel;
using UiPath.Excel.Activities.Design.Services.Helpers;
using System;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Extensions;

namespace UiPath.Excel.Activities.Design.Services
{
    internal class ColumnNameOptionsProvider : BaseOptionsProvider
    {
        public ColumnNameOptionsProvider(IExcelExpressionTranslator translator) : base(translator)
        {
        }

        public override bool ShouldApply(Type autocompleteType, Dictionary<string, object> context)
            => autocompleteType == typeof(ExcelColumnHeaderNamesDummyType);

        public override IEnumerable<ExcelAutoCompleteOption> ComputeOptions(
            ISimpleWorkbookFile workbook,
            UiPathExpression tokenizedExpression,
            Dictionary<string, object> context,
            int maxDepth,
            string memberName,
            object[] memberNameArguments)
        {
            var hasHeaders = context.HasHeaders();
            // An expression that does not resolve to a workbook item gives no options.
            var item = Translator.FromExpression(tokenizedExpression, false);
            if (item is null)
            {
                return Enumerable.Empty<ExcelAutoCompleteOption>();
            }

            return ComputeColumnNames(workbook, item, hasHeaders).Select(i =>
            {
                // Header text wins over the address, and a non-empty address expression overrides
                // both.
                var range = i.Name ?? i.Address;
                if (!string.IsNullOrEmpty(i.AddressExpr))
                {
                    range = i.AddressExpr;
                }

                var translatedRange = ExcelBuilderFactory.Create(Translator.ExpressionLanguage).ColumnName(range).BuildAndReset();

                // A column with no name, such as a generic letter column, gets its label from the
                // default column name format. Named columns show their text as it is.
                return new ExcelAutoCompleteOption
                {
                    Label = string.IsNullOrWhiteSpace(i.Name) ? string.Format(UiPath_Excel_Activities_Design.AutoCompleteDefaultColumnName, range) : range,
                    ExpressionType = typeof(string),
                    Expression = translatedRange,
                    IconBrushUri = ExcelIconsMapper.GetIconFor(i, true),
                };
            });
        }

        private static IEnumerable<ExcelNamedItem> ComputeColumnNames(
            ISimpleWorkbookFile workbook,
            ExcelNamedItem item,
            bool hasHeaders)
        {
            // Branch order matters: the header check must come before the plain Sheet and Range
            // branches, which list letter columns only when headers are off.
            if (item.Type == ExcelNamedItemType.Table)
            {
                return workbook.NamedItems.GetTableFields(item.Name);
            }

            if ((item.Type == ExcelNamedItemType.Sheet || item.Type == ExcelNamedItemType.Range) && hasHeaders)
            {
                // Reads the item's first row. Each cell is changed in place into a column header,
                // and its address is replaced by the column name of that address, keeping the cell
                // address when the lookup returns nothing. The Select is lazy, so these lookups
                // run only when the result is enumerated.
                return workbook.NamedItems.ReadRangeRow(item.Sheet, item.Address, 1).Select(c =>
                {
                    c.Type = ExcelNamedItemType.ColumnHeader;
                    c.Address = workbook.GetRange(item.Sheet, c.Address)?.FirstAddressColumnName ?? c.Address;
                    return c;
                });
            }

            if (item.Type == ExcelNamedItemType.Sheet)
            {
                return CreateSheetColumnItems(workbook.GetRangeNumberOfColumns(item.Name, string.Empty), item);
            }

            if (item.Type == ExcelNamedItemType.PivotTable)
            {
                // Columns are counted over the pivot table's own sheet and range, so the letters
                // start at its first column.
                var pivotItem = workbook.GetPivotTableInfo(item.Name, item.Sheet);
                var pivotTableColumnNumber = workbook.GetRangeNumberOfColumns(pivotItem.Sheet, pivotItem.Address);
                return CreateRangeColumnItems(workbook, pivotTableColumnNumber, pivotItem);
            }

            if (item.Type == ExcelNamedItemType.Range)
            {
                var rangeColumnNumber = workbook.GetRangeNumberOfColumns(item.Sheet, item.Address);
                return CreateRangeColumnItems(workbook, rangeColumnNumber, item);
            }

            // Any other item type has no columns to offer.
            return new List<ExcelNamedItem>();
        }
    }
}
