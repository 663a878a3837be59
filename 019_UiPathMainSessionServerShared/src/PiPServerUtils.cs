/*
 * Server-side hosting helpers. One runs the IPC service on the per-user pipe; the other returns a
 * task that ends when a given process exits.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.MainSessionServer.Shared
{
    public static class PiPServerUtils
    {
        public static async Task StartNamedPipeServer<T>(string serverName)
            where T : class, IMainSessionService
        {
            // T is registered as a singleton, so one instance and its pending-release counts serve
            // every client. The task completes only when the host stops running.
            await new ServiceHostBuilder(new ServiceCollection().AddIpc().AddLogging().AddSingleton(typeof(IMainSessionService), typeof(T)).BuildServiceProvider())
                .UseNamedPipes(new NamedPipeSettings(NamedPipeHelper.GetServerPipeName(serverName)))
                .AddEndpoint(new EndpointSettings(typeof(IMainSessionService), null, typeof(T)))
                .Build()
                .RunAsync();
        }

        public static Task WaitForProcessExit(int pid)
        {
            Process process = null;
            try
            {
                // A missing process makes GetProcessById throw, so the returned task completes at
                // once.
                process = Process.GetProcessById(pid);
            }
            catch (Exception)
            {
                // process not found
                return Task.CompletedTask;
            }

            // The wait runs on a thread-pool thread so that the caller gets an awaitable task.
            return Task.Run(() => process.WaitForExit());
        }
    }
}
