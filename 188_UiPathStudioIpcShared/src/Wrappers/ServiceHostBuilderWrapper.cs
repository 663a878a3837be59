using System;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.Studio.Ipc.Shared.Wrappers
{
    /// <summary>
    /// The IPC library's host builder over the given services, made through a factory so that the
    /// servers can be built by the container.
    /// </summary>
    public class ServiceHostBuilderWrapper : IServiceHostBuilder
    {
        public delegate ServiceHostBuilderWrapper Factory(IServiceProvider serviceProvider);

        private readonly ServiceHostBuilder _builder;

        public ServiceHostBuilderWrapper(IServiceProvider serviceProvider)
        {
            _builder = new ServiceHostBuilder(serviceProvider);
        }

        public ServiceHostBuilderWrapper UseNamedPipes(NamedPipeSettings settings)
        {
            _builder.UseNamedPipes(settings);
            return this;
        }

        public ServiceHostBuilderWrapper AddEndpoint<TContract, TCallbackContract>()
            where TContract : class
            where TCallbackContract : class
        {
            _builder.AddEndpoint<TContract, TCallbackContract>();
            return this;
        }

        /// <summary>An endpoint of the contract served by the given instance.</summary>
        public ServiceHostBuilderWrapper AddEndpoint(Type contractType, object service)
        {
            _builder.AddEndpoint(new EndpointSettings(contractType, service));
            return this;
        }

        public ServiceHost Build() => _builder.Build();

        IServiceHostBuilder IServiceHostBuilder.UseNamedPipes(NamedPipeSettings settings) => UseNamedPipes(settings);

        IServiceHostBuilder IServiceHostBuilder.AddEndpoint(Type contractType, object service) => AddEndpoint(contractType, service);
    }
}
