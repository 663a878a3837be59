/*
 * Runs every registered IStartupTask one after another in a single dependency-injection scope,
 * then runs the web host. Any exception from a task or the host is logged through NLog and
 * rethrown, and the NLog log manager is shut down on every exit.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Web.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class StartupTaskWebHostExtensions
    {
        public static async Task RunWithTasksAsync(this IWebHost webHost)
        {
            try
            {
                await RunWithTasksAsyncInternal(webHost);
            }
            catch (Exception ex)
            {
                var logger = LogManager.GetCurrentClassLogger();
                logger.Error(ex, "exception at startup");
                throw;
            }
            finally
            {
                LogManager.Shutdown();
            }
        }

        private static async Task RunWithTasksAsyncInternal(this IWebHost webHost)
        {
            // The scope is disposed before the host starts, so scoped services used by the tasks
            // do not outlive them.
            using (var scope = webHost.Services.CreateScope())
            {
                var services = scope.ServiceProvider.GetServices<IStartupTask>();
                foreach (var task in services)
                {
                    await task.ExecuteAsync();
                }
            }

            await webHost.RunAsync();
        }
    }
}
