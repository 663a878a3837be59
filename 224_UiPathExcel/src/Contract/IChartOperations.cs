/*
 * Declares chart work on a workbook: inserting a chart from a wrapped range, then reading,
 * exporting and editing it. Apart from InsertChart, every method addresses a chart by the name of
 * its sheet plus the chart's name.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel.Contract;

public interface IChartOperations
{
    string InsertChart(RangeWrapper rangeWrapper, string destSheet, ExcelChartType type, int top, int left, int width, int height);
    ChartInfo GetChart(string sheetName, string name);
    void CopyToClipboard(string sheetName, string name);
    void SaveAsPicture(string sheetName, string name, string filePath, bool replaceExistingFile);
    void SetChartTitle(string sheetName, string name, string title = "", bool titleVisible = true);
    void SetChartSourceTable(string chartSheetName, string chartName, string tableName, string tableSheet);
    void SetChartSourceSheet(string chartSheetName, string chartName, string sourceSheet);
    void SetChartSourceRange(string sheetName, string name, string sourceRange, string sourceSheet);
    /// <summary>
    /// Either bound is nullable, so one end can be given without the other.
    /// </summary>
    void SetAxisBounds(string sheetName, string name, double? minBound, double? maxBound, bool setHorizontalAxis);
    void SetAxisTitle(string sheetName, string name, bool showTitle, string title, bool setHorizontalAxis);
    AxisInfo GetAxisInfo(string sheetName, string chartName, XlAxisType axisType);
    /// <summary>
    /// Chart data comes back as text in nested string sequences, not as a DataTable.
    /// </summary>
    IEnumerable<IEnumerable<string>> GetChartData(string sheetName, string chartName);
    void ShowLegend(string sheetName, string chartName, bool showLegend);
    void ShowDataLabels(string sheetName, string chartName, bool showDataLabels);
}
