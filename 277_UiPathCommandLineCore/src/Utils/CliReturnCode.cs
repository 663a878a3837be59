/*
 * Exit codes mirror TaskReturnCode, so success is 0 and failure is 1.
 */
namespace UiPath.CommandLine.Core.Utils;
public static class CliReturnCode
{
    public const int Success = TaskReturnCode.Success;
    public const int Failure = TaskReturnCode.Failure;
}
