/*
 * Builds process start parameters from a session start message by passing its file path, arguments
 * and target session positionally.
 */
namespace UiPath.Models;

public static class StartProcessParametersExtensions
{
    public static StartProcessParameters ToStartProcessParameters(this StartProcessInSessionMessage message) =>
        new(message.FilePath, message.Arguments, message.TargetSession);
}
