using System;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    /// <summary>
    /// Runs an action on a sheet, or on a range of a sheet, of the workbook's current workbook. A
    /// null sheet name means the current worksheet. The sheet and range objects fetched here are
    /// released when the action ends; the current worksheet stays with the workbook.
    /// </summary>
    internal class ExcelActionExecutor
    {
        private readonly ExtendedWorkbookApplication _app;

        public ExcelActionExecutor(ExtendedWorkbookApplication app)
        {
            _app = app ?? throw new ArgumentNullException(nameof(app));
        }

        public T ExecuteForCurrentWorkbook<T>(Func<Range, T> func, string sheet, string range) =>
            ExecuteForRange(sheet, range, (app, xSheet, xRange) => func(xRange));

        public void ExecuteForSheet(string sheet, Action<Worksheet> action) =>
            ExecuteForSheet<object>(sheet, xSheet =>
            {
                action(xSheet);
                return null;
            });

        public T ExecuteForSheet<T>(string sheet, Func<Worksheet, T> func)
        {
            if (sheet == null)
            {
                return func(_app.CurrentWorksheet);
            }
            using (SystemExtensions.DisposeWithReleaseComObject(_app.GetSheetByNameOrThrow(sheet), out var xSheet))
            {
                return func(xSheet);
            }
        }

        public void ExecuteForRange(string sheet, string range, Action<Range> action) =>
            ExecuteForRange<object>(sheet, range, (app, xSheet, xRange) =>
            {
                action(xRange);
                return null;
            });

        public T ExecuteForRange<T>(string sheet, string range, Func<Worksheet, Range, T> func) =>
            ExecuteForRange(sheet, range, (app, xSheet, xRange) => func(xSheet, xRange));

        /// <summary>
        /// A range address that the sheet does not have fails with the range's own message.
        /// </summary>
        public T ExecuteForRange<T>(string sheet, string range, Func<Application, Worksheet, Range, T> func) =>
            ExecuteForSheet(sheet, xSheet =>
            {
                using (SystemExtensions.DisposeWithReleaseComObject(
                           ExcelContextHelper.Execute(() => xSheet.Range[range], ExcelContext.RangeWithAddress, range), out var xRange))
                {
                    return func(_app.ExcelApp.ComObj, xSheet, xRange);
                }
            });
    }
}
