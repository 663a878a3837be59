/*
 * Builds the dependency-injection container for the IPC host, with logging forwarded to the
 * process trace listeners, CoreIpc services and HostService as the ITerminalService.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using UiPath.CoreIpc;
using UiPath.Terminal.Service;

namespace UiPath.Terminal.Host.Service
{
	public static class IpcHelpers
	{
		public static IServiceProvider ConfigureServices()
		{
			return new ServiceCollection()
				.AddLogging(builder =>
				{
					foreach (var listener in
							System.Diagnostics.Trace.Listeners
							.Cast<System.Diagnostics.TraceListener>()
							.Where(l => !(l is System.Diagnostics.DefaultTraceListener)))
					{
						// Each non-default Trace listener becomes a trace-source logger whose
						// switch passes all levels, so IPC logs reach the same sinks as Trace
						// calls.
						builder.AddTraceSource(new System.Diagnostics.SourceSwitch(listener.Name, "All"), listener);
					}
				})
				.AddIpc()
				.AddSingleton<ITerminalService, HostService>()
				.BuildServiceProvider();
		}

		public static ServiceHost ValidateAndBuild(this ServiceHostBuilder serviceHostBuilder)
		{
			return serviceHostBuilder.Build();
		}
	}
}
