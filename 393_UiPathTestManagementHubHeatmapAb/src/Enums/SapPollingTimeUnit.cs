/*
 * Time units for SAP polling; Days is 0, the default value.
 */
namespace UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
public enum SapPollingTimeUnit
{
    Days = 0,
    Hours = 1,
    Minutes = 2,
    Seconds = 3
}
