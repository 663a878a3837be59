/*
 * Registers SapCo2 RFC support and exposes the application configuration through the options
 * system.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using SapCo2.Core.Extensions;
using SapCo2.Extensions;

namespace UiPath.TestManagementHub.Heatmap.SAP.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// The same configuration instance is bound as options and is also the source of the RFC
    /// settings. The services collection is returned so calls can be chained.
    /// </summary>
    public static IServiceCollection AddSapCo2HeatmapCore(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services.AddOptions<IConfiguration>();
        services.Configure<IOptions<IConfiguration>>(configuration);
        services.AddSapCo2(rfcConfiguration =>
        {
            rfcConfiguration.ReadFromConfiguration(configuration);
        });
        services.BuildServiceProvider();
        return services;
    }
}
