using System.Configuration;
using UiPath.Studio.Contracts.Configuration;

namespace UiPath.Studio.App.Configuration
{
    public class AppConfiguration : IAppConfiguration
    {
        private const string TelemetryEnabledKey = "TelemetryEnabled";

        /// <summary>On unless the config file's "TelemetryEnabled" setting is "false" or "0".</summary>
        public bool TelemetryEnabled
        {
            get
            {
                var value = ConfigurationManager.AppSettings[TelemetryEnabledKey]?.Trim();
                return !(value == "0" || string.Equals(value, "false", System.StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
