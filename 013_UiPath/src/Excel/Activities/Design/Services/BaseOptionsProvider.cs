/*
 * Base for the Excel autocomplete option providers, where each subclass decides through
 * ShouldApply whether it handles a request and builds its options in ComputeOptions using the
 * shared expression translator. The static helpers turn a column count into generic column header
 * items. The count is capped, so an unknown or very wide area yields at most 50 columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Extensions;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Helpers;


namespace UiPath.Excel.Activities.Design.Services
{
    internal abstract class BaseOptionsProvider
    {
        private const int MaxSheetColumnIndex = 50;

        protected readonly IExcelExpressionTranslator Translator;

        public abstract bool ShouldApply(Type autocompleteType, Dictionary<string, object> context);

        public abstract IEnumerable<ExcelAutoCompleteOption> ComputeOptions(
            ISimpleWorkbookFile workbook,
            UiPathExpression tokenizedExpression,
            Dictionary<string, object> context,
            int maxDepth,
            string memberName,
            object[] memberNameArguments);

        protected BaseOptionsProvider(IExcelExpressionTranslator translator)
        {
            Translator = translator;
        }

        /// <summary>
        /// Columns start at the sheet's first column: index 0 becomes column number 1, so a count
        /// of 3 gives A, B and C.
        /// </summary>
        protected static IEnumerable<ExcelNamedItem> CreateSheetColumnItems(int columnCount, ExcelNamedItem parentItem)
            => Enumerable.Range(0, GetBoundColumnNumber(columnCount))
                .Select(idx => new ExcelNamedItem
                {
                    Name = null,
                    Index = idx,
                    Sheet = parentItem.Sheet,
                    Type = ExcelNamedItemType.ColumnHeader,
                    Address = ExcelUtilities.ConvertColumnIndexToColumnLetter(idx + 1),
                });

        protected static IEnumerable<ExcelNamedItem> CreateRangeColumnItems(
            ISimpleWorkbookFile workbook,
            int columnCount,
            ExcelNamedItem parentItem)
        {
            // The range is looked up eagerly, so a range missing from the workbook throws
            // ArgumentException when the method is called, not when the result is enumerated.
            var rangeStartingCol = workbook.GetRange(parentItem.Sheet, parentItem.Address)?.FirstAddressColumnIndex
                ?? throw new ArgumentException(
                    string.Format(
                        UiPath_Excel_Activities_Design.RangeNotFoundFormat,
                        parentItem.Address,
                        parentItem.Sheet),
                    nameof(parentItem));

            // Index stays the 0-based position, while the letter is offset by the range's first
            // column index. For example, a start index of 3 with 2 columns converts 3 and 4.
            return Enumerable.Range(0, GetBoundColumnNumber(columnCount))
                .Select(idx => new ExcelNamedItem
                {
                    Name = null,
                    Index = idx,
                    Sheet = parentItem.Sheet,
                    Type = ExcelNamedItemType.ColumnHeader,
                    Address = ExcelUtilities.ConvertColumnIndexToColumnLetter(idx + rangeStartingCol),
                });
        }

        /// <summary>
        /// Zero is treated as unknown and mapped to the cap. For example, 0 or 80 give 50, while 12
        /// stays 12.
        /// </summary>
        protected static int GetBoundColumnNumber(int columnCount)
        {
            if (columnCount == 0 || columnCount > MaxSheetColumnIndex)
            {
                return MaxSheetColumnIndex;
            }

            return columnCount;
        }
    }
}
