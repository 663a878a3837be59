/*
 * Hands out AppDomainContainers while building the next one in the background, so a caller waits
 * only for a domain that is already under construction. It can also hold a single staged container
 * keyed by a case-insensitive set of assembly paths. That container is returned only when a later
 * request names the same set. Disposal releases the staged container and the pending preloaded
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    public class AppDomainContainerManager : IAppDomainContainerManager
    {
        private const string DefaultAppDomainName = "Workflow domain";

        private IAppDomainContainer _staged;
        private HashSet<string> _assembliesPaths;
        /// <summary>
        /// This is the container being built for the next Create call, and it is replaced each time
        /// one is handed out.
        /// </summary>
        private Task<IAppDomainContainer> _preloaded;

        private readonly SemaphoreSlim _asyncLock;
        private bool _isDisposed;

        public AppDomainContainerManager()
        {
            _asyncLock = new SemaphoreSlim(1, 1);

            SetPreloaded();
        }

        public async Task<IAppDomainContainer> Create(CancellationToken ct = default)
        {
            // The lock turns taking the preloaded task and starting its replacement into one step,
            // so two concurrent callers never receive the same container.
            await _asyncLock.WaitAsync(ct);

            try
            {
                Task<IAppDomainContainer> task = _preloaded;

                SetPreloaded();

                return await task;
            }
            finally
            {
                _asyncLock.Release();
            }
        }

        private void SetPreloaded()
        {
            // Each domain name gets a new GUID suffix, so the names of successive domains differ.
            _preloaded = Task.Run(() => new AppDomainContainer($"{DefaultAppDomainName} [{Guid.NewGuid()}]") as IAppDomainContainer);
        }

        public IAppDomainContainer GetStaged(string[] assemblyPaths)
        {
            if (assemblyPaths == null)
            {
                throw new ArgumentNullException(nameof(assemblyPaths));
            }

            IAppDomainContainer staged = _staged;

            // Paths are compared as lowercase sets, so order, case and duplicates are ignored: a
            // container staged with "C:\A.dll" matches a request for "c:\a.DLL". On a match the
            // container passes to the caller and is forgotten here; otherwise it stays staged and
            // null is returned.
            if (staged != null && _assembliesPaths.SetEquals(assemblyPaths.Select(p => p.ToLowerInvariant())))
            {
                _staged = null;
                _assembliesPaths = null;

                return staged;
            }

            return null;
        }

        public void SetStaged(IAppDomainContainer staged, IEnumerable<string> assemblyPaths)
        {
            if (assemblyPaths == null)
            {
                throw new ArgumentNullException(nameof(assemblyPaths));
            }

            // Any earlier staged container is disposed first, even when the staged argument turns
            // out to be null just below.
            ClearStaged();

            _staged = staged ?? throw new ArgumentNullException(nameof(staged));
            _assembliesPaths = new HashSet<string>(assemblyPaths.Select(p => p.ToLowerInvariant()));
        }

        public void ClearStaged()
        {
            if (_staged != null && !_staged.IsDisposed)
            {
                _staged.Dispose();
            }

            _staged = null;
            _assembliesPaths = null;
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            _asyncLock.Dispose();

            ClearStaged();

            try
            {
                // Result blocks until the background creation finishes so its domain can be
                // unloaded; a failed creation is traced instead of thrown.
                _preloaded.Result.Dispose();
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }
    }
}
