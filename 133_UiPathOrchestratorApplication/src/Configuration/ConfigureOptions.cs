using Microsoft.Extensions.Configuration;

namespace UiPath.Orchestrator.Application.Configuration
{
    /// <summary>
    /// Reads an options class from the configuration, from the section named after the class
    /// (FeatureOptions from "FeatureOptions"); missing values keep the class's defaults.
    /// </summary>
    public class ConfigureOptions
    {
        private readonly IConfiguration _configuration;

        public ConfigureOptions(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public T Get<T>() where T : class, new()
        {
            return _configuration.GetSection(typeof(T).Name).Get<T>() ?? new T();
        }
    }
}
