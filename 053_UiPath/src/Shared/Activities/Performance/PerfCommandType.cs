/*
 * Kinds of performance command. Undefined is 0 and so is the default.
 */
namespace UiPath.Shared.Activities.Performance
{
    public enum PerfCommandType
    {
        Undefined,
        Start,
        Stop,
        Alive,
        Data,
        Error
    }
}
