/*
 * Answers whether the RobotJS component is installed as a service.
 */
namespace UiPath.BrowserInvocation.Shared.Utilities.Interface
{
    public interface IServiceProcessUtility
    {
        bool IsRobotJsInstalledAsService();
    }
}
