/*
 * Creates, reads and changes embedded charts in an Excel workbook through COM interop, working
 * through the shared ExtendedWorkbookApplication wrapper. Most methods follow one pattern:
 * activate a sheet with SetSheet, find the ChartObject by sheet and chart name, open its inner
 * Chart, ChartArea or Axis COM objects in nested using blocks that release them, apply the change,
 * then call AutoSaveWorkbook. GetChart, GetChartData and GetAxisInfo only read, returning plain
 * ChartInfo, AxisInfo or string lists. SetAxisTitle and SetAxisBounds call GetChart first to check
 * the chart category before touching an axis. The source-setting methods get the source range on
 * one sheet, then switch to the chart's sheet while still holding that range.
 */
using UiPath.Excel.Contract;
#nullable enable

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;
using UiPath.Shared;

using TimeoutException = UiPath.Excel.Exceptions.TimeoutException;

namespace UiPath.Excel
{
    internal class ChartOperations : IChartOperations
    {
        /// <summary>
        /// Shared wrapper whose current worksheet is changed by SetSheet, so after a call the
        /// active sheet is whichever sheet the method selected last.
        /// </summary>
        private readonly ExtendedWorkbookApplication _workbookApp;

        public ChartOperations(ExtendedWorkbookApplication app)
        {
            _workbookApp = app;
        }

        /// <summary>
        /// Returns the name Excel gave the new chart. For a table, the table's own range is fetched
        /// and released once the chart exists; a plain range is passed on as is and is not released
        /// here.
        /// </summary>
        public string InsertChart(RangeWrapper rangeWrapper, string destSheet, ExcelChartType type, int top, int left, int width, int height)
        {
            Microsoft.Office.Interop.Excel.Range? chartSourceRange;
            string returnedValue;

            if (rangeWrapper.ListObject != null)
            {
                // If we have a listobject, get the range from it. This prevents weirdness from happening with the range object.
                using (_workbookApp.XlRange(() => rangeWrapper.ListObject?.Range, out chartSourceRange))
                {
                    returnedValue = InsertChartInternal(chartSourceRange, destSheet, type, top, left, width, height);
                }
            }
            else
            {
                returnedValue = InsertChartInternal(rangeWrapper.Range, destSheet, type, top, left, width, height);
            }

            return returnedValue;
        }

        /// <summary>
        /// An empty string is rejected the same way as null, with ArgumentNullException. Position
        /// and size come from the ChartObject, while type, title and legend come from its inner
        /// Chart.
        /// </summary>
        public ChartInfo GetChart(string sheetName, string name)
        {
            if (string.IsNullOrEmpty(sheetName))
            {
                throw new ArgumentNullException(nameof(sheetName));
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            _workbookApp.SetSheet(sheetName, false);
            using (_workbookApp.XlChart(sheetName, name, out var chart))
            using (_workbookApp.XlObject(() => chart.Chart, out Microsoft.Office.Interop.Excel.Chart chartInfo))
            {
                string? title = null;
                // ChartTitle is read only when HasTitle is true, so a chart without a title
                // reports a null Title.
                if (chartInfo.HasTitle)
                {
                    using var _ = _workbookApp.XlObject(() => chartInfo.ChartTitle, out ChartTitle? chartTitle);

                    title = chartTitle.Text;
                }

                // True if any series shows labels. The loop uses Excel's 1-based series indices
                // and stops at the first match: with three series where only the second has
                // labels, it ends at i = 2.
                var hasDataLabels = false;
                using (_workbookApp.XlObject(() => chartInfo.SeriesCollection(), out SeriesCollection? seriesCollection))
                {
                    for (int i = 1; i <= seriesCollection.Count; i++)
                    {
                        using var _ = _workbookApp.XlObject(() => seriesCollection.Item(i), out Microsoft.Office.Interop.Excel.Series? series);

                        if (series.HasDataLabels)
                        {
                            hasDataLabels = true;
                            break;
                        }
                    }
                }

                // ChartType goes through GetChartType, so an unmapped interop type becomes Other,
                // and ChartCategory is derived from that mapped value.
                var returnedValue = new ChartInfo
                {
                    Name = chart.Name,
                    Height = chart.Height,
                    Width = chart.Width,
                    Left = chart.Left,
                    Top = chart.Top,
                    Title = title,
                    ChartType = GetChartType(chartInfo.ChartType),
                    ChartCategory = ExcelChartHelper.GetChartCategory(GetChartType(chartInfo.ChartType)),
                    HasLegend = chartInfo.HasLegend,
                    HasDataLabels = hasDataLabels
                };
                return returnedValue;
            }
        }

        /// <summary>
        /// The existence check runs on the sanitized path, so an existing file without
        /// replaceExistingFile throws before the workbook is touched. Exporting does not change the
        /// workbook, so there is no autosave.
        /// </summary>
        public void SaveAsPicture(string sheetName, string name, string filePath, bool replaceExistingFile)
        {
            filePath = ChartOperationsHelper.GetSanitizedImagePath(filePath);
            if (File.Exists(filePath) && !replaceExistingFile)
            {
                throw new ArgumentException(string.Format(Properties.UiPath_Excel.ChartOperations_ImageFileAllreadyExists, filePath));
            }

            _workbookApp.SetSheet(sheetName, false);
            using (_workbookApp.XlChart(sheetName, name, out ChartObject chartObject))
            using (chartObject.Chart.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Chart chart))
            using (chart.ChartArea.DisposeWithReleaseComObject(out ChartArea chartArea))
            {
                chartArea.Select();
                chart.Export(filePath);
            }
        }

        /// <summary>
        /// Selects the chart area and copies it to the clipboard. The workbook is not saved because
        /// nothing in it changes.
        /// </summary>
        public void CopyToClipboard(string sheetName, string name)
        {
            _workbookApp.SetSheet(sheetName, false);
            using (_workbookApp.XlChart(sheetName, name, out ChartObject chartObject))
            using (chartObject.Chart.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Chart chart))
            using (chart.ChartArea.DisposeWithReleaseComObject(out ChartArea chartArea))
            {
                chartArea.Select();
                chartArea.Copy();
            }
        }

        /// <summary>
        /// HasTitle is set before ChartTitle is opened, so the title object exists when its text is
        /// written. When titleVisible is false the title is removed and the title argument is
        /// ignored.
        /// </summary>
        public void SetChartTitle(string sheetName, string name, string title = "", bool titleVisible = true)
        {
            _workbookApp.SetSheet(sheetName, false);
            using (_workbookApp.XlChart(sheetName, name, out ChartObject chartObject))
            using (chartObject.Chart.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Chart chart))
            {
                chart.HasTitle = titleVisible;

                if (titleVisible)
                {
                    using (chart.ChartTitle.DisposeWithReleaseComObject(out ChartTitle chartTitle))
                    {
                        chartTitle.Text = title;
                    }
                }
            }

            // Runs after the using blocks end, so the chart's COM references are already released
            // when the workbook saves.
            _workbookApp.AutoSaveWorkbook();
        }

        /// <summary>
        /// The table is looked up while tableSheet is active. Its range stays held while the chart
        /// sheet is activated, and the switch is skipped when both names match.
        /// </summary>
        public void SetChartSourceTable(string chartSheetName, string chartName, string tableName, string tableSheet)
        {
            _workbookApp.SetSheet(tableSheet, false);
            using (_workbookApp.GetTable(tableName).DisposeWithReleaseComObject(out ListObject listObject))
            using (listObject.Range.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Range range))
            {
                if (_workbookApp.CurrentWorksheetName != chartSheetName)
                {
                    _workbookApp.SetSheet(chartSheetName, false);
                }

                using (_workbookApp.XlChart(chartSheetName, chartName, out ChartObject chartObject))
                using (chartObject.Chart.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Chart chart))
                {
                    chart.SetSourceData(range);
                }
            }

            _workbookApp.AutoSaveWorkbook();
        }

        /// <summary>
        /// Everything in the source sheet's UsedRange becomes the chart data, including any stray
        /// cells that widen the used area.
        /// </summary>
        public void SetChartSourceSheet(string chartSheetName, string chartName, string sourceSheet)
        {
            _workbookApp.SetSheet(sourceSheet, false);
            using (_workbookApp.CurrentWorksheet.UsedRange.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Range range))
            {
                if (_workbookApp.CurrentWorksheetName != chartSheetName)
                {
                    _workbookApp.SetSheet(chartSheetName, false);
                }

                using (_workbookApp.XlChart(chartSheetName, chartName, out ChartObject chartObject))
                using (chartObject.Chart.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Chart chart))
                {
                    chart.SetSourceData(range);
                }
            }

            _workbookApp.AutoSaveWorkbook();
        }

        /// <summary>
        /// sourceRange is an address string such as "A1:C10", resolved on sourceSheet. sheetName
        /// and name identify the chart, which may sit on a different sheet.
        /// </summary>
        public void SetChartSourceRange(string sheetName, string name, string sourceRange, string sourceSheet)
        {
            _workbookApp.SetSheet(sourceSheet, false);
            using (_workbookApp.CurrentWorksheet.Range[sourceRange].DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Range range))
            {
                if (sheetName != _workbookApp.CurrentWorksheetName)
                {
                    _workbookApp.SetSheet(sheetName, false);
                }

                using (_workbookApp.XlChart(sheetName, name, out ChartObject chartObject))
                using (chartObject.Chart.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Chart chart))
                {
                    chart.SetSourceData(range);
                }
            }

            _workbookApp.AutoSaveWorkbook();
        }

        /// <summary>
        /// There is no separate SetSheet call here because GetChart has already activated
        /// sheetName. It also supplies the category used to reject charts without axes.
        /// </summary>
        public void SetAxisTitle(string sheetName, string name, bool showTitle, string title, bool setHorizontalAxis)
        {
            var chartInfo = GetChart(sheetName, name);
            if (!ExcelChartHelper.HasAxes(chartInfo.ChartCategory))
            {
                throw new ExcelException(string.Format(Properties.UiPath_Excel.UpdateChartX_SetAxisTitle_NoAxisError, LocalizedEnum<ExcelChartType>.GetLocalizedValue(chartInfo.ChartType).Name));
            }

            using (_workbookApp.XlChart(sheetName, name, out ChartObject chartObject))
            using (chartObject.Chart.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Chart chart))
            {
                XlAxisType axisType;

                // Bar charts have a reversed axis
                if (chartInfo.ChartCategory == ExcelChartCategory.Bar)
                {
                    // For example, setHorizontalAxis = true picks xlCategory on a Column chart but
                    // xlValue on a Bar chart.
                    axisType = setHorizontalAxis ? XlAxisType.xlValue : XlAxisType.xlCategory;
                }
                else
                {
                    axisType = setHorizontalAxis ? XlAxisType.xlCategory : XlAxisType.xlValue;
                }

                // Only the primary axis group is changed; secondary axes keep their titles.
                Axis axis = chart.Axes(axisType, XlAxisGroup.xlPrimary);
                using (axis.DisposeWithReleaseComObject())
                { 
                    axis.HasTitle = showTitle;

                    if (showTitle)
                    {
                        using (axis.AxisTitle.DisposeWithReleaseComObject(out AxisTitle axisTitle))
                        {
                            axisTitle.Text = title;
                        }
                    }
                }
            }

            _workbookApp.AutoSaveWorkbook();
        }

        /// <summary>
        /// Two checks run in order: the chart must have a known category that has axes, then
        /// AxisHasBounds must allow bounds on the chosen axis. A null bound turns automatic scaling
        /// back on for that end.
        /// </summary>
        public void SetAxisBounds(string sheetName, string name, double? minBound, double? maxBound, bool setHorizontalAxis)
        {
            var chartInfo = GetChart(sheetName, name);
            if (!chartInfo.ChartCategory.HasValue || !ExcelChartHelper.HasAxes(chartInfo.ChartCategory))
            {
                throw new ExcelException(string.Format(Properties.UiPath_Excel.UpdateChartX_SetAxisBounds_NoAxesError, LocalizedEnum<ExcelChartType>.GetLocalizedValue(chartInfo.ChartType).Name));
            }

            var chartCategory = chartInfo.ChartCategory.Value;
            if (!ExcelChartHelper.AxisHasBounds(chartCategory, setHorizontalAxis))
            {
                throw new ExcelException(string.Format(Properties.UiPath_Excel.UpdateChartX_SetAxisBounds_NoBoundsOnSelectedAxisError, LocalizedEnum<ExcelChartCategory>.GetLocalizedValue(chartCategory).Name));
            }

            _workbookApp.SetSheet(sheetName, false);
            using (_workbookApp.XlChart(sheetName, name, out ChartObject chartObject))
            using (chartObject.Chart.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Chart chart))
            {
                Axis axis;

                // On Scatter charts both axes are numeric, so the horizontal one is reached as
                // xlCategory. Every other combination that passes the checks uses the value axis.
                if (setHorizontalAxis && chartCategory == ExcelChartCategory.Scatter)
                {
                    axis = chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                }
                else
                {
                    axis = chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary);
                }

                using (axis.DisposeWithReleaseComObject())
                { 
                    // Each end is set on its own. With minBound null and maxBound 100, the maximum
                    // is fixed at 100 and the minimum goes back to automatic.
                    if (maxBound.HasValue)
                    {
                        axis.MaximumScaleIsAuto = false;
                        axis.MaximumScale = maxBound.Value;
                    }
                    else
                    {
                        axis.MaximumScaleIsAuto = true;
                    }

                    if (minBound.HasValue)
                    {
                        axis.MinimumScaleIsAuto = false;
                        axis.MinimumScale = minBound.Value;
                    }
                    else
                    {
                        axis.MinimumScaleIsAuto = true;
                    }
                }
            }

            _workbookApp.AutoSaveWorkbook();
        }

        /// <summary>
        /// Returns one inner list per series, in collection order, holding that series' Values as
        /// strings, with null cells kept as null entries. Nothing calls SetSheet here; the chart is
        /// found by the sheet name passed to XlChart.
        /// </summary>
        public IEnumerable<IEnumerable<string>> GetChartData(string sheetName, string chartName)
        {
            var returnedValue = new List<List<string>>();
            using (_workbookApp.XlChart(sheetName, chartName, out ChartObject chartObject))
            using (chartObject.Chart.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Chart chart))
            {
                SeriesCollection seriesCollection = chart.SeriesCollection();
                using (seriesCollection.DisposeWithReleaseComObject())
                {
                    for (int i = 1; i <= seriesCollection.Count; i++)
                    {
                        using var _ = _workbookApp.XlObject(() => seriesCollection.Item(i), out Microsoft.Office.Interop.Excel.Series? series);

                        // If Values is not an array, values is null. values?.Length is then null,
                        // the condition j <= null is false, and the series adds an empty list.
                        var values = series.Values as System.Array;
                        var vals = new List<string>();
                        // The index runs from 1 to Length, so it relies on the returned array
                        // having a lower bound of 1.
                        for (int j = 1; j <= values?.Length; j++)
                        {
                            vals.Add(values.GetValue(j)?.ToString());
                        }
                        returnedValue.Add(vals);
                    }
                }
            }
            return returnedValue;
        }

        public AxisInfo GetAxisInfo(string sheetName, string chartName, XlAxisType axisType)
        {
            // Pie charts never report bounds. The value axis always does, and the category axis
            // does only on Scatter charts. For example, xlCategory on a Line chart gives false, so
            // both scales stay null.
            bool ChartHasMinMaxScale(XlChartType chartType)
            {
                // A chart type missing from the map falls back to Other, as in GetChart.
                var chartCategory = ExcelChartHelper.GetChartCategory(GetChartType(chartType));
                if (chartCategory == ExcelChartCategory.Pie)
                {
                    return false;
                }
                if (axisType == XlAxisType.xlCategory && chartCategory == ExcelChartCategory.Scatter)
                {
                    return true;
                }

                if (axisType == XlAxisType.xlValue)
                {
                    return true;
                }

                return false;
            }

            _workbookApp.SetSheet(sheetName, false);
            var returnedValue = new AxisInfo();
            using (_workbookApp.XlChart(sheetName, chartName, out ChartObject chartObject))
            using (chartObject.Chart.DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Chart chart))
            {
                Axis axis = chart.Axes(axisType, XlAxisGroup.xlPrimary);
                using (axis.DisposeWithReleaseComObject())
                {
                    if (ChartHasMinMaxScale(chart.ChartType))
                    {
                        // An automatic scale is reported as null, the same convention
                        // SetAxisBounds uses, where null sets the axis back to automatic.
                        returnedValue.MaximumScale = !axis.MaximumScaleIsAuto ? axis.MaximumScale : (double?)null;
                        returnedValue.MinimumScale = !axis.MinimumScaleIsAuto ? axis.MinimumScale : (double?)null;
                    }

                    if (axis.HasTitle)
                    {
                        using (axis.AxisTitle.DisposeWithReleaseComObject(out AxisTitle axisTitle))
                        {
                            returnedValue.Title = axisTitle.Text;
                        }
                    }
                }
            }

            return returnedValue;
        }

        /// <summary>
        /// Turns the chart legend on or off, then autosaves.
        /// </summary>
        public void ShowLegend(string sheetName, string chartName, bool showLegend)
        {
            _workbookApp.SetSheet(sheetName, false);
            using (_workbookApp.XlChart(sheetName, chartName, out ChartObject chartObject))
            using (_workbookApp.XlObject(() => chartObject.Chart, out Microsoft.Office.Interop.Excel.Chart chart))
            {
                chart.HasLegend = showLegend;
            }

            _workbookApp.AutoSaveWorkbook();
        }

        /// <summary>
        /// SetElement applies labels to the whole chart. GetChart later reports HasDataLabels as
        /// true if any one series has labels.
        /// </summary>
        public void ShowDataLabels(string sheetName, string chartName, bool showDataLabels)
        {
            _workbookApp.SetSheet(sheetName, false);
            using (_workbookApp.XlChart(sheetName, chartName, out ChartObject chartObject))
            using (_workbookApp.XlObject(() => chartObject.Chart, out Microsoft.Office.Interop.Excel.Chart chart))
            {
                if (showDataLabels)
                {
                    chart.SetElement(MsoChartElementType.msoElementDataLabelShow);
                }
                else
                {
                    chart.SetElement(MsoChartElementType.msoElementDataLabelNone);
                }
            }

            _workbookApp.AutoSaveWorkbook();
        }

        /// <summary>
        /// Map lookup that falls back to Other for interop chart types without an entry.
        /// </summary>
        private static ExcelChartType GetChartType(XlChartType excelObjectChartType)
        {
            if (ExcelChartHelper.InteropChartTypeToChartTypeMap.ContainsKey(excelObjectChartType))
            {
                return ExcelChartHelper.InteropChartTypeToChartTypeMap[excelObjectChartType];
            }

            return ExcelChartType.Other;
        }

        /// <summary>
        /// Activates destSheet, adds a chart there with the given geometry, then sets its type,
        /// title flag and data. Callers use the returned name as the chart name in later XlChart
        /// lookups.
        /// </summary>
        private string InsertChartInternal(Microsoft.Office.Interop.Excel.Range sourceDataRange, string destSheet, ExcelChartType type, int top, int left, int width, int height)
        {
            _workbookApp.SetSheet(destSheet, false);

            using (_workbookApp.XlObject(() => _workbookApp.CurrentWorksheet.ChartObjects(), out ChartObjects charts))
            using (_workbookApp.XlObject(() => charts.Add(left, top, width, height), out ChartObject chartObject))
            using (_workbookApp.XlObject(() => chartObject.Chart, out Microsoft.Office.Interop.Excel.Chart chart))
            {
                // type must have an entry in ChartTypeToInteropMap; the indexer is used directly,
                // unlike the ContainsKey check in GetChartType.
                var chartType = ExcelChartHelper.ChartTypeToInteropMap[type];

                chart.ChartType = chartType;
                // The type is set before SetSourceData binds the range, and HasTitle switches on
                // the title element for every new chart.
                chart.HasTitle = true;
                chart.SetSourceData(sourceDataRange);

                // The save happens inside the using blocks, before the chart's COM objects are
                // released and its name is read.
                _workbookApp.AutoSaveWorkbook();

                return chartObject.Name;
            }
        }
    }
}
