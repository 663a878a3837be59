using System;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.Studio.Ipc.Shared.Wrappers
{
    /// <summary>
    /// The IPC library's host builder over the given services, made through a factory so that the
    /// servers can be built by the container.
    /// </summary>
    public class ServiceHostBuilderWrapper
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

        public ServiceHost Build() => _builder.Build();
    }
}
