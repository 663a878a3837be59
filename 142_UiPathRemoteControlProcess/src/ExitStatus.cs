/*
 * Exit outcome codes; zero, the enum default, means Unknown.
 */
namespace UiPath.RemoteControl.Process
{
    public enum ExitStatus
    {
        Unknown = 0,
        Unauthorized = 1,
        Success = 2
    }
}
