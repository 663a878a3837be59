/*
 * Command kinds, with None as an explicit value for no command.
 */
namespace UiPath.Core
{
    public enum CommandType
    {
        Start, Stop, Kill, None
    }
}
