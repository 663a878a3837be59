/*
 * Integer task results: 0 for success and 1 for failure.
 */
namespace UiPath.CommandLine.Core.Utils;
public static class TaskReturnCode
{
    public const int Success = 0;
    public const int Failure = 1;
}
