/*
 * Log severity rising from Trace to Fatal; numbered from 1, so the default zero has no name.
 */
namespace UiPath.TestManagementHub.Studio.Abstractions.Enums;

public enum RobotLogLevel
{
    Trace = 1,
    Info = 2,
    Warn = 3,
    Error = 4,
    Fatal = 5
}
