using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.App.URL
{
    /// <summary>
    /// Help links under the help address that the host set (<see cref="UrlHelper.HelpBaseUrl"/>),
    /// opened by the app launcher.
    /// </summary>
    public class DevelopmentUrlService : IUrlService
    {
        private readonly IAppLauncherService _appLauncherService;

        public DevelopmentUrlService(IAppLauncherService appLauncherService)
        {
            _appLauncherService = appLauncherService;
        }

        public string GetHelpUrl(string path) => UrlHelper.GetHelpUrl(path);

        public void OpenDocumentation(string url) => OpenUrl(GetHelpUrl(url));

        public void OpenUrl(string url) => _appLauncherService.LaunchProcess(url);

        /// <summary>The studio's pages lie at the help address itself.</summary>
        public string StudioHelpUrlFormat => string.Empty;
    }
}
