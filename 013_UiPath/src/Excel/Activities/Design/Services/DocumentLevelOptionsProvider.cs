/*
 * Builds the document-level autocomplete options that list a workbook's sheets, cells, ranges,
 * tables, pivot tables and charts, and it accepts every request. With no member name,
 * ComputeOptions lists the workbook's named items and drops types excluded by the edited
 * property's metadata; at depth 1 it keeps only sheets and tables. With member Sheet and a sheet
 * name argument, it lists that sheet's items. Each item becomes an option grouped by sheet, whose
 * types and label depend on its kind and whose expression comes from the translator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities.Presentation.Model;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Extensions;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel;
using UiPath.Excel.Activities.Design.Services.Helpers;

namespace UiPath.Excel.Activities.Design.Services
{
    
    internal class DocumentLevelOptionsProvider : BaseOptionsProvider
    {
        public DocumentLevelOptionsProvider(IExcelExpressionTranslator translator) : base(translator)
        {
        }

        public override bool ShouldApply(Type autocompleteType, Dictionary<string, object> context) => true;

        public override IEnumerable<ExcelAutoCompleteOption> ComputeOptions(
            ISimpleWorkbookFile workbook,
            UiPathExpression tokenizedExpression,
            Dictionary<string, object> context,
            int maxDepth,
            string memberName,
            object[] memberNameArguments)
        {
            // The edited property is read from the context under ModelPropertyKey, and its type
            // later decides whether a RowCount child is added.
            var mp = context.GetValueOrDefault("ModelPropertyKey") as ModelProperty;
            var propertyType = mp?.PropertyType;

            if (string.IsNullOrEmpty(memberName))
            {
                var excluded = CompileOptionsToExclude(mp);

                // A maxDepth of 0 or less matches neither filter condition, so nothing is
                // returned. The same flag drives both the label prefix and the expression
                // selector.
                return workbook.NamedItems.GetNamedItems()
                    .Where(mi => !excluded.Contains(mi.Type))
                    .Where(ni => (maxDepth == 1 && IsTopLevelItem(ni)) || maxDepth > 1)
                    .Select(ni => GetDocumentLevelAutoCompleteOption(propertyType, ni, HasSheetSelectorInExpression(ni.Type), HasSheetSelectorInExpression(ni.Type)));
            }

            // The comparison is ordinal and case-sensitive, so only the exact member name Sheet is
            // handled. Items listed under a named sheet carry no sheet prefix.
            if (string.Equals(memberName, "Sheet"))
            {
                // Only the first argument is read, and a missing or empty sheet name falls through
                // to the empty list.
                var sheetName = memberNameArguments?.FirstOrDefault()?.ToString();

                if (!string.IsNullOrEmpty(sheetName))
                {
                    return workbook.NamedItems.GetNamedItems(sheetName)
                        .Select(ni => GetDocumentLevelAutoCompleteOption(propertyType, ni, false, false));
                }
            }

            return new List<ExcelAutoCompleteOption>();
        }

        /// <summary>
        /// Only Exclude entries whose value is PivotTable map to a type; other values become null
        /// and OfType drops them. For example, metadata Exclude=PivotTable yields a set holding
        /// just PivotTable.
        /// </summary>
        private ISet<ExcelNamedItemType> CompileOptionsToExclude(ModelProperty property)
            => property.GetMetadata()
                .Where(mi => mi.Key == "Exclude")
                .Select(mi =>
                {
                    if (mi.Value == "PivotTable")
                    {
                        return ExcelNamedItemType.PivotTable;
                    }

                    return default(ExcelNamedItemType?);
                }).OfType<ExcelNamedItemType>().ToHashSet();

        private ExcelAutoCompleteOption GetDocumentLevelAutoCompleteOption(Type propertyType, ExcelNamedItem excelNamedItem, bool addSheetSelectorToLabel, bool addSheetSelectorToExpression)
        {
            var result = new ExcelAutoCompleteOption
            {
                GroupKey = excelNamedItem.Sheet,
                IsGroupOption = false,
                IconBrushUri = ExcelIconsMapper.GetIconFor(excelNamedItem, true)
            };

            string entityName;
            // Each item kind sets the expression's value type, the reference type and the label's
            // entity text. Only sheets are marked as group options, and any other kind, such as a
            // column header, throws NotSupportedException.
            switch (excelNamedItem.Type)
            {
                case ExcelNamedItemType.Sheet:
                    result.ExpressionType = typeof(WorksheetQuickHandle);
                    result.RefType = typeof(ISheetRef);
                    entityName = UiPath_Excel_Activities_Design.AutoCompleteOptionWorksheet;
                    result.IsGroupOption = true;
                    break;
                case ExcelNamedItemType.Cell:
                    result.ExpressionType = typeof(ExcelValue);
                    result.RefType = typeof(IReadWriteCellRef);
                    entityName = UiPath_Excel_Activities_Design.AutoCompleteOptionCell;
                    break;
                case ExcelNamedItemType.Range:
                    result.ExpressionType = typeof(RangeValue);
                    result.RefType = typeof(IWellDefinedReadWriteRangeRef);
                    entityName = UiPath_Excel_Activities_Design.AutoCompleteOptionRange;
                    break;
                case ExcelNamedItemType.Table:
                    result.ExpressionType = typeof(RangeValue);
                    result.RefType = typeof(ITableRef);
                    entityName = UiPath_Excel_Activities_Design.AutoCompleteOptionTable;
                    break;
                case ExcelNamedItemType.PivotTable:
                    result.ExpressionType = typeof(RangeValue);
                    result.RefType = typeof(IPivotTableRef);
                    entityName = UiPath_Excel_Activities_Design.AutoCompleteOptionPivotTable;
                    break;
                case ExcelNamedItemType.Chart:
                    result.ExpressionType = typeof(IChartRef);
                    result.RefType = typeof(IChartRef);
                    entityName = UiPath_Excel_Activities_Design.AutoCompleteOptionChart;
                    break;
                default: throw new NotSupportedException($"Item type not supported {excelNamedItem.Type}");
            }

            // For example, a range named Totals on sheet Data gives "Totals [range text]". When
            // the sheet selector is requested this becomes "Data.Totals [range text]", and sheets
            // never get the prefix.
            result.Label = $"{excelNamedItem.Name} [{entityName}]";

            if (excelNamedItem.Type != ExcelNamedItemType.Sheet && addSheetSelectorToLabel)
            {
                result.Label = $"{excelNamedItem.Sheet}.{result.Label}";
            }

            result.Expression = Translator.ToExpression(excelNamedItem, addSheetSelectorToExpression);

            // Input arguments that take a readable range reference get a RowCount child. Its
            // expression appends .RowCount to the item's expression and yields an int.
            if (propertyType != null && typeof(System.Activities.InArgument).IsAssignableFrom(propertyType) && typeof(IReadRangeRef).IsAssignableFrom(result.RefType))
            {
                result.DefaultChildren.Add(new ExcelAutoCompleteOption
                {
                    Expression = $"{result.Expression}.RowCount",
                    ExpressionType = typeof(int),
                    RefType = typeof(int),
                    Label = UiPath_Excel_Activities_Design.AutoCompleteOptionRowCount,
                    IconBrushUri = ExcelIconsMapper.GetUriForIcon("ToolsIcon"),
                });
            }

            return result;
        }

        /// <summary>
        /// Tables are referenced without a sheet selector, and all other item types include one.
        /// </summary>
        private static bool HasSheetSelectorInExpression(ExcelNamedItemType itemType)
        {
            switch (itemType)
            {
                case ExcelNamedItemType.Table: return false;
                default: return true;
            }
        }

        /// <summary>
        /// Sheets and tables are the only items offered when the requested depth is 1.
        /// </summary>
        internal static bool IsTopLevelItem(ExcelNamedItem ni)
            => ni.Type == ExcelNamedItemType.Sheet || ni.Type == ExcelNamedItemType.Table;
    }
}
