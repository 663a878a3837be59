// Stand-in for the IPC library's helpers: the service provider a client is built with.
using System;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.CoreIpc
{
    public static class IpcHelpers
    {
        public static IServiceProvider BasicIpcServiceProvider()
        {
            return new ServiceCollection().AddIpc().BuildServiceProvider();
        }

        /// <summary>A proxy of the contract whose calls go to the service host on the settings' pipe.</summary>
        public static TContract CreateProxy<TContract>(NamedPipe.NamedPipeSettings settings) where TContract : class =>
            NamedPipe.NamedPipeClient.CreateProxy<TContract>(settings);
    }
}
