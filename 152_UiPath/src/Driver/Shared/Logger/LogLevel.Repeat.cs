/*
 * Six levels from Off (value zero) to Verbose (value five), in declared order.
 */
namespace UiPath.Driver.Shared.Logger;

internal enum LogLevel
{
    Off,
    Error,
    Warning,
    Info,
    Debug,
    Verbose,
}
