using System;
using System.Reflection;
using UiPath.Studio.Contracts.Wrappers;

namespace UiPath.Studio.App.Wrappers
{
    public sealed class AppDomainWrapper : IAppDomain
    {
        public string BaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public event ResolveEventHandler AssemblyResolve
        {
            add => AppDomain.CurrentDomain.AssemblyResolve += value;
            remove => AppDomain.CurrentDomain.AssemblyResolve -= value;
        }

        public event AssemblyLoadEventHandler AssemblyLoad
        {
            add => AppDomain.CurrentDomain.AssemblyLoad += value;
            remove => AppDomain.CurrentDomain.AssemblyLoad -= value;
        }

        public event EventHandler ProcessExit
        {
            add => AppDomain.CurrentDomain.ProcessExit += value;
            remove => AppDomain.CurrentDomain.ProcessExit -= value;
        }
    }
}
