using UiPath.Studio.App.URL;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// The Business profile's links: nothing in the sources gives that profile other help addresses than the
    /// development one's, so its links are the same (under the host's help address, opened by the app launcher).
    /// </summary>
    public class BusinessUrlService : DevelopmentUrlService
    {
        public BusinessUrlService(IAppLauncherService appLauncherService) : base(appLauncherService)
        {
        }
    }
}
