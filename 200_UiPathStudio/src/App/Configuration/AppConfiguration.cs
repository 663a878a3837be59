using System.Configuration;
using UiPath.Studio.Contracts.Configuration;

namespace UiPath.Studio.App.Configuration
{
    public class AppConfiguration : IAppConfiguration
    {
        /// <summary>The config file's "TelemetryEnabled" setting; on unless it says false.</summary>
        public bool TelemetryEnabled => !bool.TryParse(ConfigurationManager.AppSettings["TelemetryEnabled"], out var enabled) || enabled;
    }
}
