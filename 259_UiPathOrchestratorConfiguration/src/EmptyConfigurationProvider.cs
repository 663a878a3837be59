using Microsoft.Extensions.Configuration;

namespace UiPath.Orchestrator.Configuration
{
    /// <summary>
    /// Provider with no values, used when a flavor file is missing.
    /// </summary>
    public class EmptyConfigurationProvider : ConfigurationProvider
    {
    }
}
