/*
 * Theme resource service whose current theme can be both read and set.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    public interface IAppDomainThemeService : IThemeResourceService
    {
        Theme CurrentTheme { get; set; }
    }
}
