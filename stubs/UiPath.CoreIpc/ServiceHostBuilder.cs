// Stand-in for the IPC library's host builder: collects the endpoints of one named-pipe host.
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.CoreIpc
{
    public class ServiceHostBuilder
    {
        internal IServiceProvider ServiceProvider { get; }
        internal NamedPipeSettings Settings { get; set; }
        internal List<(Type Contract, Type Callback)> Endpoints { get; } = new List<(Type, Type)>();

        public ServiceHostBuilder(IServiceProvider serviceProvider) => ServiceProvider = serviceProvider;

        public ServiceHostBuilder AddEndpoint<TContract, TCallback>() where TContract : class where TCallback : class
        {
            Endpoints.Add((typeof(TContract), typeof(TCallback)));
            return this;
        }

        public ServiceHost Build()
        {
            if (Settings == null)
                throw new InvalidOperationException("No transport: call UseNamedPipes first.");
            var endpoints = new List<(object, Type, Type)>();
            foreach (var (contract, callback) in Endpoints)
                endpoints.Add((ServiceProvider.GetRequiredService(contract), contract, callback));
            return new ServiceHost(Settings, endpoints);
        }
    }

    public static class IpcServiceCollectionExtensions
    {
        /// <summary>Nothing needs registering for the stand-in; kept so that callers chain as usual.</summary>
        public static IServiceCollection AddIpc(this IServiceCollection services) => services;
    }
}
