/*
 * Gets a chart handle by name; read-only, with no setter.
 */
namespace UiPath.Excel
{
    public interface IChartIndexer
    {
        ChartQuickHandle this[string name] { get; }
    }
}
