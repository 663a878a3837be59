/*
 * Contracts for changing a chart. IChartModificationModel has a single Apply step that works on an
 * IChartRef. UpdateChartModification lists the changes a user can pick, each with a localized
 * display name. ChangeDataRangeSourceType is internal and names where a new data range can come
 * from: a range, a table or a sheet. AxisOrientation picks the horizontal or vertical axis.
 */
using System.Activities.Presentation.Converters;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business.ChartModifications
{
    public interface IChartModificationModel
    {
        /// <summary>
        /// Implementations change the chart that the reference points to and return nothing.
        /// </summary>
        void Apply(IChartRef chart);
    }

    public enum UpdateChartModification
    {
        [LocalizedDisplayName(nameof(Resources.UpdateChartX_ChangeDataRangeModification))]
        ChangeDataRange,
        [LocalizedDisplayName(nameof(Resources.UpdateChartX_ModifyChartTitleModification))]
        ModifyChartTitle,
        [LocalizedDisplayName(nameof(Resources.UpdateChartX_UpdateAxisTitleModification))]
        UpdateAxisTitle,
        [LocalizedDisplayName(nameof(Resources.UpdateChartX_UpdateAxisBoundsModification))]
        UpdateAxisBounds,
        [LocalizedDisplayName(nameof(Resources.UpdateChartX_ShowHideLegendModification))]
        ShowHideLegend,
        [LocalizedDisplayName(nameof(Resources.UpdateChartX_ShowHideDataLabels))]
        ShowHideDataLabels
    }

    /// <summary>
    /// This enum has no display-name attributes, so it never shows a localized label.
    /// </summary>
    internal enum ChangeDataRangeSourceType
    {
        Range,
        Table,
        Sheet
    }

    public enum AxisOrientation
    {
        [LocalizedDisplayName(nameof(Resources.AxisOrientation_Horizontal))]
        Horizontal,
        [LocalizedDisplayName(nameof(Resources.AxisOrientation_Vertical))]
        Vertical,
    }
}
