/*
 * Runs in the shell process and carries out the discovered-activity actions that the project
 * endpoint sends as serialized search results. Each action unwraps its result and ignores a null
 * one, and package work runs on the dispatcher under a busy indicator. AddActivityInWorkflow
 * installs the package first. Only when that succeeds does it reopen the workflow and call back
 * into the project endpoint to insert the activity there.
 */
using System;
using System.Threading.Tasks;

using UiPath.PackageExplorer.Core.Services;
using UiPath.Shared;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache
{
    internal sealed class TypeCacheServiceShellEndpoint : TwoWayShellEndpointBase<ITypeCacheServiceShellEndpoint, ITypeCacheServiceProjectEndpoint>, ITypeCacheServiceShellEndpoint
    {
        private readonly IAddProjectPackageService _addProjectPackageService;
        private readonly IOpenPackageManagerService _openPackageManagerService;
        private readonly IDocumentService _documentService;
        private readonly IProjectContextNavigator _projectContextNavigator;
        private readonly IBusyService _busyService;
        private readonly IDispatcherService _dispatcherService;

        public TypeCacheServiceShellEndpoint(
            IAddProjectPackageService addProjectPackageService,
            IOpenPackageManagerService openPackageManagerService,
            IDocumentService documentService,
            IProjectContextNavigator projectContextNavigator,
            IBusyService busyService,
            IDispatcherService dispatcherService,
            IProjectProcessController processController)
            : base(processController)
        {
            _addProjectPackageService = addProjectPackageService;
            _openPackageManagerService = openPackageManagerService;
            _documentService = documentService;
            _projectContextNavigator = projectContextNavigator;
            _busyService = busyService;
            _dispatcherService = dispatcherService;
        }

        public async Task ManagePackage(JsonValue<DiscoveredActivitySearchResult> searchResult)
        {
            DiscoveredActivitySearchResult activityResult
                = searchResult.Unwrap();

            if (activityResult == null)
            {
                return;
            }

            // Opens the package manager with a search for the result's package id, on the
            // dispatcher thread.
            await _dispatcherService.InvokeAsync(() => _openPackageManagerService.SearchDependency(activityResult.PackageId));
        }

        /// <summary>
        /// Takes serialized input; a null unwrap gives false without touching the dispatcher.
        /// </summary>
        public async Task<bool> AddPackageInProject(
            JsonValue<DiscoveredActivitySearchResult> searchResult)
        {
            var activity = searchResult.Unwrap();

            if (activity == null)
            {
                return false;
            }

            return await AddPackageInProject(activity);
        }

        /// <summary>
        /// Returns Void on every path; failures are traced rather than thrown.
        /// </summary>
        public async Task<Void> AddActivityInWorkflow(
            JsonValue<DiscoveredActivitySearchResult> searchResult,
            JsonValue<object> addActivityContext)
        {
            var activityResult
                = searchResult.Unwrap();

            if (activityResult == null)
            {
                return new Void();
            }

            // The path is read before the install, so the activity goes into the document that was
            // active when the request arrived. That document is reopened before the insertion.
            var workflowFilePath = _documentService.ActiveDocument?.FilePath;
            var addPackageResult = await AddPackageInProject(activityResult);

            // A failed or thrown install stops here, so no insertion is attempted for a package
            // that is not in the project.
            if (!addPackageResult)
            {
                return new Void();
            }

            await _dispatcherService.InvokeAsync(
                async () =>
                {
                    await _projectContextNavigator.OpenDocumentAsync(workflowFilePath);

                    // The busy indicator stays up until the remote insertion call returns, and the
                    // project endpoint returns as soon as the insertion is queued.
                    using var busyScope = _busyService.Begin(strings.DiscoveredActivity_Adding);

                    try
                    {
                        // Only the assembly-qualified name goes back to the project endpoint. A
                        // null id sends null, which that endpoint ignores.
                        await RemoteExecute(
                            s => s.AddActivityInWorkflow(
                                activityResult.ActivitySearchResultId?.ActivityAssemblyQualifiedName,
                                addActivityContext,
                                workflowFilePath),
                            nameof(ITypeCacheServiceProjectEndpoint.AddActivityInWorkflow));
                    }
                    catch (Exception ex)
                    {
                        ExceptionMethods.Trace(ex);
                    }
                });

            return new Void();
        }

        /// <summary>
        /// Installs the package at the exact version from the search result, with runtime behavior
        /// NotRequired. The result stays false unless InstallAsync completes and returns true;
        /// exceptions are traced.
        /// </summary>
        private async Task<bool> AddPackageInProject(DiscoveredActivitySearchResult activity)
        {
            if (activity == null)
            {
                return false;
            }

            var result = false;

            await _dispatcherService.InvokeAsync(
                async () =>
                {
                    // The token source is handed to the busy scope and its token to the install
                    // call. Both the source and the scope are disposed when the dispatcher work
                    // ends.
                    using var cancellationTokenSource = new System.Threading.CancellationTokenSource();
                    using var scope = _busyService.Begin(strings.DiscoveredActivity_InstallPackage, cancellationTokenSource);

                    try
                    {
                        var installationPackage = new[]
                        {
                            new Studio.Contracts.Packaging.ProjectPackage(activity.PackageId, activity.PackageVersion, RuntimeBehavior.NotRequired)
                        };

                        result = await _addProjectPackageService.InstallAsync(installationPackage, cancellationTokenSource.Token);
                    }
                    catch (Exception ex)
                    {
                        ExceptionMethods.Trace(ex);
                    }
                });

            return result;
        }
    }
}
