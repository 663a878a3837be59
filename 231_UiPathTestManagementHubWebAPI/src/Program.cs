/*
 * Boots the web API host. Its configuration comes from rebuilt JSON sources plus extra sources and
 * environment variables. Before running, it validates configuration, applies migrations and
 * initializes installation data. Startup failures are logged as critical and rethrown, and NLog is
 * shut down on every exit path.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Configuration.Configuration;
using UiPath.TestManagementHub.Configuration.K8s;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;
using UiPath.TestManagementHub.WebAPI.NLog;
using NLog.Web;


namespace UiPath.TestManagementHub.WebAPI
{
    public class Program
    {
        /// <summary>
        /// This is set only after migrations and installation data are initialized. A failure in
        /// those steps therefore reaches ExceptionalLog with a null logger, and the message is
        /// written to the console instead.
        /// </summary>
        private static ILogger<Program> _logger;

        public static async Task Main(string[] args)
        {
            try
            {
                // Registered first, so exceptions raised on other threads during startup are also
                // logged.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                NLogExtensions.Register();
                var host = CreateHostBuilder(args).Build();
                // Order matters: configuration is checked before migrations use it, and both
                // finish before the host begins serving.
                host.ValidateConfigurations();
                host.RunAutomatedMigrations();
                var installationDataSettings = host.Services.GetRequiredService<IInstallationDataSettingsProvider>();
                await installationDataSettings.InitializeAsync();
                _logger = host.Services.GetRequiredService<ILogger<Program>>();

                await host.RunAsync();

                _logger.LogInformation("Stopping UiPath Test Manager.");
            }
            catch (Exception ex)
            {
                ExceptionalLog("Failed to start UiPath Test Manager.", ex);
                // Rethrown after logging so the process ends with the failure.
                throw;
            }
            finally
            {
                // Flushes and closes NLog targets so that buffered messages are written before
                // exit.
                global::NLog.LogManager.Shutdown();
            }
        }
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ExceptionalLog("Unhandled Exception.", e.ExceptionObject as Exception);
        }

        private static void ExceptionalLog(string message, Exception exception)
        {
            try
            {
                _logger.LogCritical(exception, message);
            }
            catch (Exception)
            {
                Console.WriteLine(message);
                Console.WriteLine(exception.ToString());
            }
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host
                .CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>()
                        .ConfigureAppConfiguration((hostingContext, config) =>
                        {
                            // The default JSON sources are removed and rebuilt below, so that the
                            // files, the additional configs and environment variables reach
                            // AddEncryptedConfig together as one built configuration.
                            var encryptedJsonSources =
                                config.Sources.OfType<JsonConfigurationSource>().ToList();
                            encryptedJsonSources.ForEach(json => config.Sources.Remove(json));
                            // Later sources override earlier ones. appsettings.json is required,
                            // while the environment and Protected files are optional. All of them
                            // reload on change, and environment variables, added last, win over
                            // every file.
                            var build = new ConfigurationBuilder()
                                .AddJsonFile("appsettings.json", false, true)
                                .AddJsonFile(
                                    $"appsettings.{hostingContext.HostingEnvironment.EnvironmentName}.json", true, true)
                                .AddJsonFile("appsettings.Protected.json", true, true);
                            build = ConfigurationBuilderExtensions.LoadAdditionalConfigs(build, hostingContext.HostingEnvironment, args);
                            build = build.AddEnvironmentVariables();
                            config.AddEncryptedConfig(build.Build());
                        })
                        .UseContentRoot(Directory.GetCurrentDirectory())
                        .UseIISIntegration();
                })
                .UseNLog();
    }
}
