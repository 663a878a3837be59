// Stand-in for the IPC library's helpers: the service provider a client is built with, and a
// named-pipe proxy with callbacks configured by the caller.
using System;
using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.CoreIpc
{
    public static class IpcHelpers
    {
        public static IServiceProvider BasicIpcServiceProvider()
        {
            return new ServiceCollection().AddIpc().BuildServiceProvider();
        }

        /// <summary>A proxy without callbacks.</summary>
        public static TInterface CreateProxy<TInterface>(NamedPipeSettings settings) where TInterface : class =>
            NamedPipeClient.CreateProxy<TInterface>(settings);

        public static TInterface CreateProxy<TInterface>(NamedPipeSettings settings,
            Func<NamedPipeClientBuilder<TInterface>, NamedPipeClientBuilder<TInterface>> configure) where TInterface : class
        {
            var builder = new NamedPipeClientBuilder<TInterface>(settings.PipeName);
            return (configure == null ? builder : configure(builder)).Build();
        }

        /// <summary>A proxy with callbacks, built with the caller's service provider.</summary>
        public static TInterface CreateProxy<TInterface, TCallbackInterface>(NamedPipeSettings settings,
            Func<NamedPipeClientBuilder<TInterface, TCallbackInterface>, NamedPipeClientBuilder<TInterface, TCallbackInterface>> configure,
            IServiceProvider serviceProvider)
            where TInterface : class
            where TCallbackInterface : class
        {
            var builder = new NamedPipeClientBuilder<TInterface, TCallbackInterface>(settings.PipeName, serviceProvider);
            return (configure == null ? builder : configure(builder)).Build();
        }

        public static TInterface CreateProxy<TInterface, TCallbackInterface>(NamedPipeSettings settings,
            Func<NamedPipeClientBuilder<TInterface, TCallbackInterface>, NamedPipeClientBuilder<TInterface, TCallbackInterface>> configure = null)
            where TInterface : class
            where TCallbackInterface : class
        {
            var builder = new NamedPipeClientBuilder<TInterface, TCallbackInterface>(settings.PipeName, BasicIpcServiceProvider());
            return (configure == null ? builder : configure(builder)).Build();
        }
    }
}
