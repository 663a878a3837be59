/*
 * Creates app domain containers asynchronously, with optional cancellation, and manages a staged
 * container that is looked up by assembly paths, set together with its paths, and cleared.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    public interface IAppDomainContainerManager : IDisposable
    {
        Task<IAppDomainContainer> Create(CancellationToken ct = default);

        IAppDomainContainer GetStaged(string[] assemblyPaths);

        void SetStaged(IAppDomainContainer staged, IEnumerable<string> assemblyPaths);

        void ClearStaged();
    }
}
