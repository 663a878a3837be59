/*
 * Alert severity levels, ordered from Info (0) up to Fatal (4).
 */
namespace UiPath.Core.Activities
{
    public enum AlertSeverity
    {
        Info,
        Success,
        Warning,
        Error,
        Fatal
    }
}
