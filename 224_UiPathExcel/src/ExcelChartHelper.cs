/*
 * Groups the library's own chart types into six categories and translates each type to and from
 * the Excel interop chart enumeration. GetChartCategory finds the category list that holds a type,
 * and HasAxes and AxisHasBounds then answer axis questions from that category. The two interop
 * maps hold the same 22 pairs in opposite directions. A new ExcelChartType therefore needs an
 * entry in both maps and in one category list before every lookup here recognises it. All tables
 * are static and built once with the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    public static class ExcelChartHelper
    {
        /// <summary>
        /// No chart type appears in more than one of the six lists below, so the first match
        /// GetChartCategory returns does not depend on the dictionary's enumeration order.
        /// </summary>
        private static readonly IEnumerable<ExcelChartType> AreaChartTypes = new List<ExcelChartType>()
        {
            ExcelChartType.xlArea,
            ExcelChartType.xlAreaStacked,
            ExcelChartType.xlAreaStacked100
        };

        private static readonly IEnumerable<ExcelChartType> BarChartType = new List<ExcelChartType>()
        {
            ExcelChartType.xlBarClustered,
            ExcelChartType.xlBarStacked,
            ExcelChartType.xlBarStacked100
        };

        private static readonly IEnumerable<ExcelChartType> ColumnChartType = new List<ExcelChartType>()
        {
            ExcelChartType.xlColumnClustered,
            ExcelChartType.xlColumnStacked,
            ExcelChartType.xlColumnStacked100
        };

        private static readonly IEnumerable<ExcelChartType> LineChartType = new List<ExcelChartType>()
        {
            ExcelChartType.xlLine,
            ExcelChartType.xlLineMarkers,
            ExcelChartType.xlLineMarkersStacked,
            ExcelChartType.xlLineMarkersStacked100,
            ExcelChartType.xlLineStacked,
            ExcelChartType.xlLineStacked100
        };

        /// <summary>
        /// Doughnut is grouped with pie, so it also resolves to the Pie category and HasAxes
        /// returns false for it.
        /// </summary>
        private static readonly IEnumerable<ExcelChartType> PieChartType = new List<ExcelChartType>()
        {
            ExcelChartType.xlPie,
            ExcelChartType.xlDoughnut
        };

        /// <summary>
        /// Scatter is the only category for which AxisHasBounds is true on both axes.
        /// </summary>
        private static readonly IEnumerable<ExcelChartType> ScatterChartType = new List<ExcelChartType>()
        {
            ExcelChartType.xlXYScatterSmoothNoMarkers,
            ExcelChartType.xlXYScatterSmooth,
            ExcelChartType.xlXYScatterLinesNoMarkers,
            ExcelChartType.xlXYScatterLines,
            ExcelChartType.xlXYScatter
        };

        /// <summary>
        /// GetChartCategory enumerates this map, so a category added here makes its listed types
        /// resolvable.
        /// </summary>
        public static Dictionary<ExcelChartCategory, IEnumerable<ExcelChartType>> ChartTypeByCategoryMap { get; } =
            new()
            {
                { ExcelChartCategory.Area, AreaChartTypes },
                { ExcelChartCategory.Bar, BarChartType },
                { ExcelChartCategory.Column, ColumnChartType },
                { ExcelChartCategory.Line, LineChartType },
                { ExcelChartCategory.Pie, PieChartType },
                { ExcelChartCategory.Scatter, ScatterChartType }
            };

        /// <summary>
        /// Keys are exactly the 22 types in the category lists; InteropChartTypeToChartTypeMap must
        /// stay its pair-for-pair inverse.
        /// </summary>
        internal static readonly Dictionary<ExcelChartType, XlChartType> ChartTypeToInteropMap = new Dictionary<ExcelChartType, XlChartType>
        {
            {ExcelChartType.xlArea, XlChartType.xlArea},
            {ExcelChartType.xlAreaStacked, XlChartType.xlAreaStacked},
            {ExcelChartType.xlAreaStacked100, XlChartType.xlAreaStacked100},
            {ExcelChartType.xlBarClustered, XlChartType.xlBarClustered},
            {ExcelChartType.xlBarStacked, XlChartType.xlBarStacked},
            {ExcelChartType.xlBarStacked100, XlChartType.xlBarStacked100},
            {ExcelChartType.xlColumnClustered, XlChartType.xlColumnClustered},
            {ExcelChartType.xlColumnStacked, XlChartType.xlColumnStacked},
            {ExcelChartType.xlColumnStacked100, XlChartType.xlColumnStacked100},
            {ExcelChartType.xlLine, XlChartType.xlLine},
            {ExcelChartType.xlLineMarkers, XlChartType.xlLineMarkers},
            {ExcelChartType.xlLineMarkersStacked, XlChartType.xlLineMarkersStacked},
            {ExcelChartType.xlLineMarkersStacked100, XlChartType.xlLineMarkersStacked100},
            {ExcelChartType.xlLineStacked, XlChartType.xlLineStacked},
            {ExcelChartType.xlLineStacked100, XlChartType.xlLineStacked100},
            {ExcelChartType.xlDoughnut, XlChartType.xlDoughnut},
            {ExcelChartType.xlPie, XlChartType.xlPie},
            {ExcelChartType.xlXYScatterSmoothNoMarkers, XlChartType.xlXYScatterSmoothNoMarkers},
            {ExcelChartType.xlXYScatterSmooth, XlChartType.xlXYScatterSmooth},
            {ExcelChartType.xlXYScatterLinesNoMarkers, XlChartType.xlXYScatterLinesNoMarkers},
            {ExcelChartType.xlXYScatterLines, XlChartType.xlXYScatterLines},
            {ExcelChartType.xlXYScatter, XlChartType.xlXYScatter},
        };

        /// <summary>
        /// XlChartType has many more values than these 22; any value not listed has no key here.
        /// </summary>
        internal static readonly Dictionary<XlChartType, ExcelChartType> InteropChartTypeToChartTypeMap = new Dictionary<XlChartType, ExcelChartType>
        {
            {XlChartType.xlArea, ExcelChartType.xlArea},
            {XlChartType.xlAreaStacked, ExcelChartType.xlAreaStacked},
            {XlChartType.xlAreaStacked100, ExcelChartType.xlAreaStacked100},
            {XlChartType.xlBarClustered, ExcelChartType.xlBarClustered},
            {XlChartType.xlBarStacked, ExcelChartType.xlBarStacked},
            {XlChartType.xlBarStacked100, ExcelChartType.xlBarStacked100},
            {XlChartType.xlColumnClustered, ExcelChartType.xlColumnClustered},
            {XlChartType.xlColumnStacked, ExcelChartType.xlColumnStacked},
            {XlChartType.xlColumnStacked100, ExcelChartType.xlColumnStacked100},
            {XlChartType.xlLine, ExcelChartType.xlLine},
            {XlChartType.xlLineMarkers, ExcelChartType.xlLineMarkers},
            {XlChartType.xlLineMarkersStacked, ExcelChartType.xlLineMarkersStacked},
            {XlChartType.xlLineMarkersStacked100, ExcelChartType.xlLineMarkersStacked100},
            {XlChartType.xlLineStacked, ExcelChartType.xlLineStacked},
            {XlChartType.xlLineStacked100, ExcelChartType.xlLineStacked100},
            {XlChartType.xlDoughnut, ExcelChartType.xlDoughnut},
            {XlChartType.xlPie, ExcelChartType.xlPie},
            {XlChartType.xlXYScatterSmoothNoMarkers, ExcelChartType.xlXYScatterSmoothNoMarkers},
            {XlChartType.xlXYScatterSmooth, ExcelChartType.xlXYScatterSmooth},
            {XlChartType.xlXYScatterLinesNoMarkers, ExcelChartType.xlXYScatterLinesNoMarkers},
            {XlChartType.xlXYScatterLines, ExcelChartType.xlXYScatterLines},
            {XlChartType.xlXYScatter, ExcelChartType.xlXYScatter},
        };

        /// <summary>
        /// Returns the category whose list contains the type. For example, xlLineMarkersStacked is
        /// found in the Line list and yields Line.
        /// </summary>
        internal static ExcelChartCategory? GetChartCategory(this ExcelChartType chartType)
        {
            foreach (var chartTypes in ChartTypeByCategoryMap)
            {
                // The LINQ Contains performs a linear scan of a small list.
                if (chartTypes.Value.Contains(chartType))
                    return chartTypes.Key;
            }

            // This line is reached only when no list holds the type; HasAxes treats the resulting
            // null as having no axes.
            return null;
        }

        /// <summary>
        /// False only for Pie and null. For example, xlDoughnut resolves to Pie and gives false,
        /// while xlBarStacked resolves to Bar and gives true.
        /// </summary>
        internal static bool HasAxes(this ExcelChartCategory? chartCategory)
            => chartCategory is ExcelChartCategory.Scatter or ExcelChartCategory.Bar or ExcelChartCategory.Column or ExcelChartCategory.Line or ExcelChartCategory.Area;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so Scatter is true for both axes, Bar only for the
        /// horizontal axis, and every other category, Pie included, only for the vertical axis. For
        /// example, Column with horizontalAxis false gives true, and Bar with false gives false.
        /// </summary>
        internal static bool AxisHasBounds(this ExcelChartCategory chartCategory, bool horizontalAxis) =>
            chartCategory == ExcelChartCategory.Scatter
            || chartCategory == ExcelChartCategory.Bar && horizontalAxis
            || chartCategory != ExcelChartCategory.Bar && !horizontalAxis;
    }
}
