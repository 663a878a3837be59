/*
 * Process commands with explicit values; the default value zero is StartProcess.
 */
namespace UiPath.Core.Enums
{
    public enum CommandType
    {
        StartProcess = 0,
        StopProcess = 1,
        None = 2
    }
}
