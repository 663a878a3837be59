// Stand-in for the maker's UiPath.Platform.Logging.Abstractions package: registers the typed
// IUiPathLogger<T> over the host's logging, with the logging options the caller sets.
using System;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.Platform.Logging.Abstractions
{
    public class UiPathLoggingOptions
    {
        /// <summary>Whether personal data may be written to the log as it is.</summary>
        public bool ShowPii { get; set; }
    }

    public static class UiPathLoggingServiceCollectionExtensions
    {
        public static IServiceCollection AddUiPathLogging(this IServiceCollection services, Action<UiPathLoggingOptions> configure)
        {
            services.AddLogging();
            services.Configure(configure);
            services.AddSingleton(typeof(IUiPathLogger<>), typeof(UiPathLogger<>));
            return services;
        }
    }
}
