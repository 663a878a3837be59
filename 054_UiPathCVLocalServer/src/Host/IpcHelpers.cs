/*
 * Builds the dependency container behind the IPC host that ServiceCtrl creates. Logging is
 * forwarded to the process's trace listeners, and IHostService resolves to one shared
 * CVLocalServerHostService instance.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Linq;
using UiPath.CoreIpc;
using UiPath.CVLocalServer.Core;
#nullable enable

namespace UiPath.CVLocalServer.Host;

internal static class IpcHelpers
{
    /// <summary>
    /// Forwards straight to Build on the builder.
    /// </summary>
    public static ServiceHost ValidateAndBuild(this ServiceHostBuilder serviceHostBuilder) => serviceHostBuilder.Build();

    public static IServiceProvider ConfigureServices()
    {
        return
            new ServiceCollection()
            .AddLogging(builder =>
            {
                // Skips the default listener and routes every log level to each other listener,
                // through a trace source named after that listener.
                foreach (TraceListener listener in Trace.Listeners.Cast<TraceListener>().Where(l => l is not DefaultTraceListener))
                {
                    builder.AddTraceSource(new SourceSwitch(listener.Name, nameof(SourceLevels.All)), listener);
                }
            })
            .AddIpc()
            .AddSingleton<IHostService, CVLocalServerHostService>()
            .BuildServiceProvider();
    }
}
