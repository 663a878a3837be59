using System;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    /// <summary>
    /// Builds the range that a copy, append or clear works on from the range's description: the
    /// addressed range, a table, a pivot table or a sheet's used range, less its header row when
    /// asked, clipped to the sheet's used range when asked. Build returns null when nothing is left.
    /// </summary>
    public class RangeWrapperBuilder
    {
        private readonly Microsoft.Office.Interop.Excel.Workbook _workbook;
        private readonly ExcelRangeInfo _source;
        private bool _skipHeaders;
        private bool _skipTableHeaders;
        private bool _intersectWithUsedRange;
        private bool _smartExtend;

        internal RangeWrapperBuilder(Microsoft.Office.Interop.Excel.Workbook workbook, ExcelRangeInfo source)
        {
            _workbook = workbook ?? throw new ArgumentNullException(nameof(workbook));
            _source = source ?? throw new ArgumentNullException(nameof(source));
        }

        /// <summary>
        /// skip drops the first row of a plain range or sheet; skipTableHeaders drops a table's
        /// header row (by default the same as skip).
        /// </summary>
        public RangeWrapperBuilder WithSkipHeaders(bool skip, bool? skipTableHeaders = null)
        {
            _skipHeaders = skip;
            _skipTableHeaders = skipTableHeaders ?? skip;
            return this;
        }

        public RangeWrapperBuilder WithUsedRangeIntersection(bool intersect)
        {
            _intersectWithUsedRange = intersect;
            return this;
        }

        /// <summary>
        /// A source given as whole columns is cut to the rows that the sheet uses, so that a copy
        /// does not take the sheet's million empty rows. excludeHeaders drops the first used row.
        /// </summary>
        public RangeWrapperBuilder WithSmartExtendRange(bool enabled, bool excludeHeaders)
        {
            _smartExtend = enabled;
            if (enabled && excludeHeaders)
            {
                _skipHeaders = true;
            }
            return this;
        }

        public RangeWrapper Build()
        {
            Worksheet sheet = _workbook.Worksheets[_source.WorksheetName];
            Range range = GetSourceRange(sheet, out var isTable);
            if (range == null)
            {
                return null;
            }

            if ((_intersectWithUsedRange || (_smartExtend && IsWholeColumns(range, sheet))) && !isTable)
            {
                range = sheet.Application.Intersect(range, sheet.UsedRange);
                if (range == null)
                {
                    return null;
                }
            }

            if (!isTable && _skipHeaders)
            {
                var rows = range.Rows.Count;
                if (rows <= 1)
                {
                    return null;
                }
                range = range.Offset[1, 0].Resize[rows - 1, range.Columns.Count];
            }

            return new RangeWrapper(range);
        }

        private Range GetSourceRange(Worksheet sheet, out bool isTable)
        {
            isTable = false;
            switch (_source.Type)
            {
                case ExcelRangeType.Table:
                    isTable = true;
                    ListObject table = sheet.ListObjects[_source.Name];
                    return _skipTableHeaders ? table.DataBodyRange : table.Range;
                case ExcelRangeType.PivotTable:
                    PivotTable pivotTable = (PivotTable)sheet.PivotTables(_source.Name);
                    return pivotTable.TableRange1;
                case ExcelRangeType.Sheet:
                    return sheet.UsedRange;
                default:
                    return ExcelContextHelper.Execute(() => sheet.Range[_source.Address], ExcelContext.RangeWithAddress, _source.Address);
            }
        }

        private static bool IsWholeColumns(Range range, Worksheet sheet) => range.Rows.Count == sheet.Rows.Count;
    }
}
