/*
 * Each member has an explicit value and 2 is unassigned, so casting 2 gives an unnamed BuildType.
 */
namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    public enum BuildType
    {
        NONE = 0,
        INTERVAL = 1,
        DAILY = 3,
    }
}
