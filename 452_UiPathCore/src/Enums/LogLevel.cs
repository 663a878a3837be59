/*
 * Log levels in rising order, from Trace as 0 up to Fatal as 5.
 */
namespace UiPath.Core.Enums
{
    public enum LogLevel
    {
        Trace, Debug, Info, Warn, Error, Fatal
    }
}
