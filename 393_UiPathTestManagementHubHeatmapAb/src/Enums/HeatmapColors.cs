/*
 * Heatmap colour roles, numbered 0 to 3 by declaration order.
 */
namespace UiPath.TestManagementHub.Heatmap.Abstractions.Enums
{
    public enum HeatmapColors
    {
        Passed,
        Failed,
        NoTestCaseAssigned,
        ModuleColor
    }
}
