// Stand-in for the IPC library's hosting helpers: a named-pipe host registered with the
// application's services runs while the application's host runs.
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.CoreIpc
{
    public static class NamedPipeHostingExtensions
    {
        /// <summary>Serves the endpoints that configure adds on the given pipe while the host runs.</summary>
        public static IServiceCollection AddNamedPipe(this IServiceCollection services, NamedPipeSettings settings, Action<ServiceHostBuilder> configure) =>
            services.AddSingleton<IHostedService>(provider => new NamedPipeHostedService(provider, settings, configure));

        /// <summary>An endpoint without callbacks.</summary>
        public static ServiceHostBuilder AddEndpoint<TContract>(this ServiceHostBuilder builder) where TContract : class
        {
            builder.Endpoints.Add((typeof(TContract), null, null));
            return builder;
        }

        private sealed class NamedPipeHostedService : IHostedService
        {
            private readonly ServiceHost _host;
            private Task _running;

            public NamedPipeHostedService(IServiceProvider provider, NamedPipeSettings settings, Action<ServiceHostBuilder> configure)
            {
                var builder = new ServiceHostBuilder(provider).UseNamedPipes(settings);
                configure(builder);
                _host = builder.Build();
            }

            public Task StartAsync(CancellationToken cancellationToken)
            {
                _running = _host.RunAsync();
                return Task.CompletedTask;
            }

            public Task StopAsync(CancellationToken cancellationToken)
            {
                _host.Dispose();
                return _running ?? Task.CompletedTask;
            }
        }
    }
}
