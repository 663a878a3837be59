using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace UiPath.TestManagementHub.Common.Extensions;

/// <summary>
/// Reads a settings class from its section of the application settings: the class name without
/// its "Configuration" ending ("Basic" for BasicConfiguration), else that name with "Config" or
/// "Settings" after it ("UserConfig"), else that name under the product's prefix
/// ("UiPath.TestManagementHub.IdentityServer"), else the full class name. A missing section gives
/// the class's defaults.
/// </summary>
public static class ConfigurationExtensions
{
    public static T GetConfig<T>(this IConfiguration configuration) where T : class, new()
    {
        var name = typeof(T).Name;
        var baseName = name.EndsWith("Configuration", StringComparison.Ordinal) ? name[..^"Configuration".Length] : name;
        foreach (var sectionName in new[] { baseName, baseName + "Config", baseName + "Settings", "UiPath.TestManagementHub." + baseName, name })
        {
            var section = configuration.GetSection(sectionName);
            if (section.Exists())
            {
                return section.Get<T>() ?? new T();
            }
        }

        return new T();
    }

    /// <summary>
    /// Registers the settings class, read as GetConfig reads it, for the services that take it as
    /// IOptions.
    /// </summary>
    public static IServiceCollection AddConfig<T>(this IServiceCollection services, IConfiguration configuration) where T : class, new()
        => services.AddSingleton(Options.Create(configuration.GetConfig<T>()));
}
