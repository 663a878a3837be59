/*
 * Disposable container of loaded assemblies. It loads assemblies from paths, optionally with a
 * cross-domain cancellation token, returning an array of load results, adds already loaded
 * assemblies, and lists the assemblies that activities come from.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    public interface IAssemblyContainer : IDisposable
    {
        IReadOnlyCollection<IAssemblyInfo> Assemblies { get; }

        AssemblyLoadResult[] LoadAssemblies(string[] paths);

        AssemblyLoadResult[] LoadAssemblies(string[] paths, IAppDomainCancellationToken cancellationToken);

        bool AddAssembly(Assembly assembly);

        /// <summary>The loaded assemblies that the activities come from.</summary>
        IReadOnlyCollection<Assembly> GetActivitiesAssemblies();

        bool IsDisposed { get; }
    }
}
