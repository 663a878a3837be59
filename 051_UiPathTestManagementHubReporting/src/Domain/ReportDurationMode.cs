/*
 * Each value equals the length of its reporting bucket in days.
 */
namespace UiPath.TestManagementHub.Reporting.Domain
{
    public enum ReportDurationMode
    {
        DAY = 1,
        WEEK = 7,
    }
}
