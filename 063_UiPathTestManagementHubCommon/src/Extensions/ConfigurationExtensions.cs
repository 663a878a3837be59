using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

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
        var section = FindSection<T>(configuration);
        return section == null ? new T() : section.Get<T>() ?? new T();
    }

    /// <summary>
    /// Registers IOptions&lt;T&gt; bound to the section that GetConfig reads.
    /// </summary>
    public static IServiceCollection AddConfig<T>(this IServiceCollection services, IConfiguration configuration) where T : class, new()
    {
        var section = FindSection<T>(configuration);
        return section == null ? services.AddOptions<T>().Services : services.Configure<T>(section);
    }

    private static IConfigurationSection FindSection<T>(IConfiguration configuration)
    {
        var name = typeof(T).Name;
        var baseName = name.EndsWith("Configuration", StringComparison.Ordinal) ? name[..^"Configuration".Length] : name;
        return new[] { baseName, baseName + "Config", baseName + "Settings", "UiPath.TestManagementHub." + baseName, name }
            .Select(configuration.GetSection)
            .FirstOrDefault(section => section.Exists());
    }
}
