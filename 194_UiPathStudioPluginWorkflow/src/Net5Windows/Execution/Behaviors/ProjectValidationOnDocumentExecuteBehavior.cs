/*
 * Works out what to validate before a document runs: the document plus every workflow it
 * references, directly or indirectly, or else the whole project. References are followed round by
 * round through the database query service, and each round queries only the files the previous
 * round discovered. An unavailable query service or any non-literal reference switches to full
 * project validation. Code documents and documents without a path get empty arguments.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Net5Windows.Execution.Behaviors.Interfaces;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Net5Windows.Execution.Behaviors
{
    internal sealed class ProjectValidationOnDocumentExecuteBehavior : IProjectValidationOnDocumentExecuteBehavior
    {
        private readonly IDataBaseQueryService _dbQueryService;
        private readonly IProjectService _projectService;
        private readonly IFileSystem _fileSystem;

        public ProjectValidationOnDocumentExecuteBehavior(
            IDataBaseQueryService dbQueryService,
            IProjectService projectService,
            IFileSystem fileSystem)
        {
            _dbQueryService = dbQueryService;
            _projectService = projectService;
            _fileSystem = fileSystem;
        }

        public async Task<ValidateOnExecuteInputArgs> GetValidateOnExecuteArgs(IDocument document, CancellationToken ct = default)
        {
            // A missing project or project directory throws, because referenced file names are
            // resolved relative to this directory.
            var projectDir = _projectService.CurrentProject?.Directory;
            if (string.IsNullOrEmpty(projectDir))
                throw new NotSupportedException(); // invalid project instance

            var validateOnExecuteArgs = new ValidateOnExecuteInputArgs();
            if (string.IsNullOrEmpty(document?.FilePath))
            {
                return validateOnExecuteArgs;
            }

            if (!_dbQueryService.IsAvailble)
            {
                validateOnExecuteArgs.PerformFullProjectValidation = true;
                return validateOnExecuteArgs;
            }

            if (document is ICodeDocument)
            {
                return validateOnExecuteArgs;
            }

            // itemsToValidate holds every file seen so far, which stops a file from being queried
            // twice; pendingQueryFiles holds only the files discovered in the current round.
            List<string> itemsToValidate = new List<string> { document.FilePath };
            List<string> pendingQueryFiles = new List<string> { document.FilePath };

            // The loop ends when a round finds no new files or a callback chose full validation.
            // For example, A references B and C, and B references C: round one queries A and
            // queues B and C, round two queries both, finds C already known, and stops.
            while (pendingQueryFiles.Any() && !validateOnExecuteArgs.PerformFullProjectValidation)
            {
                // Takes a snapshot before clearing, because the callback adds to pendingQueryFiles
                // while the query runs.
                var workflows = pendingQueryFiles.ToList();
                pendingQueryFiles.Clear();

                var queryReferencedFilesArgs = new QueryReferencedFilesArgs
                {
                    Workflows = workflows
                };

                void OnChunkReceived(IReadOnlyCollection<QueryReferencedFilesResult> batch)
                {
                    // Any reference without a literal expression ends the walk: the batch is
                    // skipped and full validation is chosen.
                    if (batch.SelectMany(r => r.References).Any(r => r.HasLiteralExpression == false))
                    {
                        validateOnExecuteArgs.PerformFullProjectValidation = true;
                        return;
                    }

                    // Referenced names are combined with the project directory, and IsPathEqual
                    // skips paths that are already collected.
                    foreach (var path in batch.SelectMany(n => n.References).Select(r => _fileSystem.Path.Combine(projectDir, r.ReferencedFileName)))
                    {
                        if (!itemsToValidate.Any(p => p.IsPathEqual(path)))
                        {
                            pendingQueryFiles.Add(path);
                            itemsToValidate.Add(path);
                        }
                    }
                }

                var queryArgs = new DataBaseServiceCallArgs<QueryReferencedFilesResult>
                {
                    OnResultChunkReceived = OnChunkReceived,
                    CancellationToken = ct,
                };

                await _dbQueryService.Query(queryReferencedFilesArgs, queryArgs);
            }

            // FilesToValidate stays empty when full validation was chosen.
            if (!validateOnExecuteArgs.PerformFullProjectValidation)
            {
                validateOnExecuteArgs.FilesToValidate = itemsToValidate;
            }

            return validateOnExecuteArgs;
        }
    }
}
