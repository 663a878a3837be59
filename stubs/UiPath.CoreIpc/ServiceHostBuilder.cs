// Stand-in for the IPC library's host builder: collects the endpoints of one host and its transport
// (UseNamedPipes or UseTcp).
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.CoreIpc
{
    public class ServiceHostBuilder
    {
        internal IServiceProvider ServiceProvider { get; }
        internal Listener Listener { get; set; }
        internal List<(Type Contract, Type Callback, object Service)> Endpoints { get; } = new List<(Type, Type, object)>();

        public ServiceHostBuilder(IServiceProvider serviceProvider) => ServiceProvider = serviceProvider;

        public ServiceHostBuilder AddEndpoint<TContract, TCallback>() where TContract : class where TCallback : class
        {
            Endpoints.Add((typeof(TContract), typeof(TCallback), null));
            return this;
        }

        public ServiceHostBuilder AddEndpoint<TContract, TCallback>(TContract service) where TContract : class where TCallback : class
        {
            Endpoints.Add((typeof(TContract), typeof(TCallback), service));
            return this;
        }

        /// <summary>An endpoint served by the given instance, else by the contract's registration.</summary>
        public ServiceHostBuilder AddEndpoint(EndpointSettings settings)
        {
            Endpoints.Add((settings.Contract, null, settings.ServiceInstance));
            return this;
        }

        public ServiceHost Build()
        {
            if (Listener == null)
                throw new InvalidOperationException("No transport: call UseNamedPipes or UseTcp first.");
            var endpoints = new List<(object, Type, Type)>();
            foreach (var (contract, callback, service) in Endpoints)
                endpoints.Add((service ?? ServiceProvider.GetRequiredService(contract), contract, callback));
            return new ServiceHost(Listener, endpoints);
        }
    }

    public class EndpointSettings
    {
        public EndpointSettings(Type contract, object serviceInstance = null, Type serviceType = null)
        {
            Contract = contract;
            ServiceInstance = serviceInstance;
            ServiceType = serviceType;
        }

        public Type Contract { get; }
        public object ServiceInstance { get; }
        public Type ServiceType { get; }
    }

    public static class IpcServiceCollectionExtensions
    {
        /// <summary>Nothing needs registering for the stand-in; kept so that callers chain as usual.</summary>
        public static IServiceCollection AddIpc(this IServiceCollection services) => services;
    }
}
