/*
 * Carries a chart's position and size, its type and optional category, name, title, and whether it
 * shows a legend and data labels.
 */
namespace UiPath.Excel
{
    public class ChartInfo
    {
        public double Height { get; set; }
        public double Width { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public ExcelChartType ChartType { get; set; }
        public ExcelChartCategory? ChartCategory { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool HasLegend { get; set; }
        public bool HasDataLabels { get; set; }
    }
}
