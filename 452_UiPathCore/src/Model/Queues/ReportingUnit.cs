/*
 * Time units for reporting; All is -1, outside the 0 to 2 range of the units.
 */
namespace UiPath.Core.Model.Queues
{
    public enum ReportingUnit
    {
        All = -1,
        Minute = 0,
        Hour = 1,
        Day = 2
    }
}
