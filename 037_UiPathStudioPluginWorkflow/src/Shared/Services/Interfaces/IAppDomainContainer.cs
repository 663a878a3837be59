/*
 * Disposable wrapper around an app domain. It has a name, an assembly container and the
 * assemblies, creates instances of a requested type and service hosts, and reports whether it has
 * been disposed.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
// ReSharper disable UnusedMemberInSuper.Global

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    public interface IAppDomainContainer : IDisposable
    {
        string Name { get; }

        IAssemblyContainer AssemblyContainer { get; }

        IEnumerable<IAssemblyInfo> Assemblies { get; }

        T Create<T>();

        IAppDomainServiceHost CreateHost();

        bool IsDisposed { get; }
    }
}
