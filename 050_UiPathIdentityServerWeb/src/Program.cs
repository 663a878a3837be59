/*
 * Builds and runs the web host. Configuration is layered from app settings, then environment
 * variables, then a key vault in cloud environments. Logging goes through NLog, which is
 * configured from an nlog.config file when one exists and from the NLog configuration section
 * otherwise.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using NLog.Web;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Web.Extensions;
using UiPath.IdentityServer.Web.Extensions.Configuration;

namespace UiPath.IdentityServer.Web
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            await CreateWebHostBuilder(args).Build().RunWithTasksAsync();
        }

        public static IWebHostBuilder CreateWebHostBuilder(string[] args) =>
            WebHost.CreateDefaultBuilder(args)
                .UseIIS()
                .UseStartup<Startup>()
                .ConfigureAppConfiguration((hostingContext, config) =>
                {
                    var env = hostingContext.HostingEnvironment;

                    AppSettingsConfigInitializer.LoadAppSettings(env, config);
                    // Added after the app settings so environment variables override any key they
                    // share, because later configuration sources take precedence.
                    config.AddEnvironmentVariables();

                    if (env.IsCloud())
                    {
                        // Registered last, so key vault values win over both app settings and
                        // environment variables.
                        config.UseAzureKeyVault("CIS");
                    }
                })
                .ConfigureLogging((hostingContext, logging) =>
                {
                    // Clears the default providers so log output does not also go to them
                    // alongside NLog (attached by UseNLog below). The Trace minimum leaves
                    // filtering to NLog's own rules.
                    logging.ClearProviders();
                    logging.SetMinimumLevel(LogLevel.Trace);

                    // A relative path, so it resolves against the process working directory, not
                    // necessarily the content root.
                    if (File.Exists("nlog.config"))
                    {
                        NLog.LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration("nlog.config");
                    }
                    else
                    {
                        // The fallback reads rules from the NLog section of the configuration
                        // built above, so they can come from app settings or environment
                        // variables.
                        NLog.LogManager.Configuration = new
                            NLog.Extensions.Logging.NLogLoggingConfiguration(
                                hostingContext.Configuration.GetSection("NLog"));

                    }
                })
                .UseNLog();
    }
}
