using UiPath.Studio.Contracts.Configuration;

namespace UiPath.Studio.App.Configuration
{
    public class AppConfiguration : IAppConfiguration
    {
    }
}
