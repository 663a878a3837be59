using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// The theme of the process that hosts the designer, as the activity icons read it: the current
    /// theme and the icon resources that go with it.
    /// </summary>
    public interface IProjectProcessThemeService : IThemeResourceService
    {
        Theme CurrentTheme { get; }
    }
}
