/*
 * Heatmap date ranges; DAY is 0 and so is the default when none is set.
 */
namespace UiPath.TestManagementHub.Heatmap.Abstractions.Enums;

public enum DateRangeType
{
    DAY = 0,
    WEEK = 1,
    MONTH = 2,
    SIX_MONTHS = 3
}
