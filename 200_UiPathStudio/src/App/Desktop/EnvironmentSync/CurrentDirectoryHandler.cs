using UiPath.Studio.Contracts.EnvironmentSync;

namespace UiPath.Studio.App.Desktop.EnvironmentSync
{
    public class CurrentDirectoryHandler : ICurrentDirectoryHandler
    {
    }
}
