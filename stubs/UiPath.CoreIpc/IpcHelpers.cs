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
    }
}
