/*
 * Adds startup steps that run on the built host before it serves requests: an optional database
 * migration, and an early check that the main configuration sections can be built.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.WebAPI
{
    public static class IHostExtension
    {
        public static void RunAutomatedMigrations(this IHost host)
        {
            // A scope is created so that scoped services can be resolved here and disposed when
            // the block ends.
            using (var scope = host.Services.CreateScope())
            {
                var enableMigrations = scope.ServiceProvider.GetRequiredService<IOptions<BasicConfiguration>>().Value.EnableAutomaticMigrations;
                if (enableMigrations)
                {
                    var initializer = scope.ServiceProvider.GetRequiredService<IDatabaseInitializer>();
                    initializer.PerformAutomaticMigrations();
                }
            }
        }

        public static void ValidateConfigurations(this IHost host)
        {
            using (var scope = host.Services.CreateScope())
            {
                // Reading Value builds each options object now, so a binding or validation error
                // in any of the three sections throws at startup rather than on first use.
                _ = scope.ServiceProvider.GetRequiredService<IOptions<BasicConfiguration>>().Value;
                _ = scope.ServiceProvider.GetRequiredService<IOptions<SecurityConfiguration>>().Value;
                _ = scope.ServiceProvider.GetRequiredService<IOptions<PlatformConfiguration>>().Value;
            }

        }
    }
}
