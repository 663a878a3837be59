/*
 * Turns an UpdateChartModification choice into a new, fresh child activity of the matching
 * modification type. Each call builds a new instance. Any enum value not listed in the switch
 * yields null rather than throwing, so callers must handle a null result.
 */
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business.ChartModifications
{
    public static class ChartModificationExtensions
    {
        public static BaseChartModification GetChartModificationActivity(this UpdateChartModification chartModification)
        {
            return chartModification switch
            {
                UpdateChartModification.ChangeDataRange => new ChangeDataRangeModification(),
                UpdateChartModification.ModifyChartTitle => new ModifyChartTitleModification(),
                UpdateChartModification.UpdateAxisTitle => new UpdateAxisTitleModification(),
                UpdateChartModification.UpdateAxisBounds => new UpdateAxisBoundsModification(),
                UpdateChartModification.ShowHideLegend => new ShowHideLegendModification(),
                UpdateChartModification.ShowHideDataLabels => new ShowHideDataLabelsModification(),
                _ => null
            };
        }
    }
}
