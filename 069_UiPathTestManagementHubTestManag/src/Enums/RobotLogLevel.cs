/*
 * Robot log levels numbered by rising severity, from Trace at 1 to Fatal at 5.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

public enum RobotLogLevel
{
    Trace = 1,
    Info = 2,
    Warn = 3,
    Error = 4,
    Fatal = 5
}
