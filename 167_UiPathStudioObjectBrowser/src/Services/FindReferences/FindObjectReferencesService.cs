/*
 * Finds the project workflows that reference an object browser object. FindReferencesAsync first
 * widens the requested references with their aliases from the shell service. It then runs a
 * database query over every workflow file of the current project. As each result chunk arrives,
 * the chunk becomes per-file lists of activity references keyed by absolute file path. IsAvailable
 * mirrors the database query service, so callers can disable the feature when it is off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences;

namespace UiPath.Studio.ObjectBrowser.Services.FindReferences
{
    public class FindObjectReferencesService : IFindObjectReferencesService
    {
        /// <summary>
        /// Stored as a delegate and invoked on each GetReferences call, so the shell service is
        /// resolved at use time rather than at construction.
        /// </summary>
        private readonly Func<IObjectBrowserShellService> _browserService;
        private readonly IDataBaseQueryService _dataBaseQueryService;
        private readonly IFileSystem _fileSystem;
        private readonly IProjectService _projectService;

        public FindObjectReferencesService(
            IProjectService projectService,
            IFileSystem fileSystem,
            IDataBaseQueryService dataBaseQueryService,
            Func<IObjectBrowserShellService> browserService)
        {
            _projectService = projectService;
            _fileSystem = fileSystem;
            _dataBaseQueryService = dataBaseQueryService;
            _browserService = browserService;
        }

        public bool IsAvailable => _dataBaseQueryService.IsAvailble;

        public async Task<IDictionary<string, IReadOnlyCollection<IFindActivityWithReferenceResult>>> FindReferencesAsync(FindObjectReferencesArgs args,
            CancellationToken cancellationToken)
        {
            var results = new Dictionary<string, IReadOnlyCollection<IFindActivityWithReferenceResult>>();
            var projectDir = _projectService.CurrentProject.Directory;
            var references = await GetReferences(args, cancellationToken);
            // Results arrive in batches through the callback, which fills the dictionary as a side
            // effect; the dictionary is returned once the awaited query completes.
            await _dataBaseQueryService.Query<QueryObjectReferencesArgs, QueryObjectReferencesResult>(
                new QueryObjectReferencesArgs
                {
                    References = references,
                    Workflows = _projectService.CurrentProject.GetAllWorkflowFiles()
                },
                new DataBaseServiceCallArgs<QueryObjectReferencesResult>
                {
                    CancellationToken = cancellationToken,
                    OnResultChunkReceived = batch =>
                    {
                        batch.ForEach(r =>
                        {
                            // InvokerFileName is combined with the project directory and
                            // normalized through Uri.LocalPath, so directory C:\P with Main.xaml
                            // gives the key C:\P\Main.xaml; an absolute InvokerFileName replaces
                            // the directory, as Path.Combine does.
                            var fullPath = new Uri(_fileSystem.Path.Combine(projectDir, r.InvokerFileName)).LocalPath;
                            // Assigning by key means a later row for the same file replaces the
                            // earlier list instead of merging with it.
                            results[fullPath] = r.References.Select(objectRef => CreateActivityReference(fullPath, objectRef)).ToList();
                        });
                    }
                });
            return results;
        }

        private IFindActivityWithReferenceResult CreateActivityReference(string workflowFilePath, ObjectReference r)
        {
            var activity = r.Activity;
            // ParentNames is reversed in place on the reference's own activity before the tree
            // path is built, so BuildTreePath receives the names opposite to the order the query
            // returned.
            activity.ParentNames.Reverse();
            return new FindActivityWithReferenceResult()
            {
                ObjectReference = r,
                Description = PathUtils.BuildTreePath(activity.ParentNames),
                FilePath = workflowFilePath,
                Name = activity.DisplayName,
            };
        }

        /// <summary>
        /// Returns args.References unchanged when it is null or when no aliases come back;
        /// otherwise the aliases follow the originals without removing duplicates, so references
        /// [a] with aliases [b, c] become [a, b, c].
        /// </summary>
        private async Task<string[]> GetReferences(FindObjectReferencesArgs args, CancellationToken cancellationToken)
        {
            var references = args.References;
            if (references != null)
            {
                var aliases = await _browserService().GetReferenceAliases(references.ToArray(), false, cancellationToken);
                if (aliases != null)
                {
                    references = references.Concat(aliases).ToArray();
                }
            }
            return references;
        }
    }
}
