/*
 * The levels run from 1 to 5, so default(LogLevel), which is 0, matches none of them.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

public enum LogLevel
{
    Trace = 1,
    Info = 2,
    Warn = 3,
    Error = 4,
    Fatal = 5,
}
