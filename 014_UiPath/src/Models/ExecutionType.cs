/*
 * The kind of execution, plus log levels that rise with severity from Verbose 0 to Critical 5,
 * with Off at 6 above them.
 */
namespace UiPath.Models
{
    public enum ExecutionType
    {
        Interactive,
        Process,
        AutonomousRobot
    }

    public enum LogLevel
    {
        Verbose = 0,

        Trace = 1,

        Information = 2,

        Warning = 3,

        Error = 4,

        Critical = 5,

        Off = 6
    }
}
