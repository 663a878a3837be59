/*
 * Connects a code analysis server to the project's error list and to the shell proxy `_proxy`.
 * `AnalyzeProjectAsync` starts a whole-project analysis by re-analyzing a running server or
 * initializing a stopped one. The server's BackgroundDiagnosticStatus events then turn
 * `_logDiagnosis` on. Diagnostic events fill `_aggregateErrors` per file. The Finished event
 * publishes the gathered errors to the errors service and sends them through the proxy. While no
 * run is collecting, single-document model updates replace that document's errors directly, one at
 * a time under `_lock`.
 */
using Newtonsoft.Json;

using System.Collections.Concurrent;
using System.Diagnostics;

using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Protocol;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.Project.Client.Ipc;

using ErrorSource = UiPath.Studio.Contracts.ErrorSource;
using EventPacket = UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Protocol.OmnisharpWireProtocol.EventPacket;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using System.IO.Abstractions;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services
{
    internal class CodeAnalyzeProjectEndpoint : TwoWayProjectEndpointBase<ICodeProjectShellEndpoint>, ICodeAnalyzeProjectEndpoint
    {
        private readonly IOmnisharpService _omnisharpService;
        private readonly IFileSystem _fileSystem;
        private readonly IProjectWrapper _projectWrapper;
        private readonly IErrorsService _errorsService;
        private readonly ICodeAnalysisService _codeAnalysisService;
        /// <summary>
        /// True while a project-wide run is collecting. While it is set, per-document updates and
        /// new analysis requests are ignored. It is volatile so every thread reads the latest
        /// value.
        /// </summary>
        private volatile bool _logDiagnosis;
        /// <summary>
        /// Cached absolute path of the project's .local/install folder, built on first use.
        /// </summary>
        private string _localInstallFolderName;

        /// <summary>
        /// Errors of the current run, keyed by file name. `QuickFixEqualityComparer` keeps a fix
        /// reported twice for the same file only once. Access is guarded by locking the dictionary
        /// itself.
        /// </summary>
        private readonly Dictionary<string, HashSet<QuickFix>> _aggregateErrors = new Dictionary<string, HashSet<QuickFix>>();
        /// <summary>
        /// Lets only one document update run at a time, so the remove-then-add pairs for documents
        /// never interleave.
        /// </summary>
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

        public CodeAnalyzeProjectEndpoint(IOmnisharpService omnisharpService, IErrorsService errorsService, IFileSystem fileSystem, IProjectWrapper projectWrapper, ICodeAnalysisService codeAnalysisService)
        {
            _omnisharpService = omnisharpService;
            _fileSystem = fileSystem;
            _projectWrapper = projectWrapper;
            _errorsService = errorsService;
            _codeAnalysisService = codeAnalysisService;

            // Both handlers are attached here, so events start arriving as soon as the endpoint is
            // constructed.
            _codeAnalysisService.OmnisharpModelUpdated += _codeAnalysisService_OmnisharpModelUpdated;
            _omnisharpService.EventReceived += OmnisharpService_EventReceived;
        }

        private async Task _codeAnalysisService_OmnisharpModelUpdated(object sender, OmnisharpUpdatedEventArgs e)
        {
            // Skips the update if the model is not initialized yet, if no fixes were sent, or if
            // the model did not change. It also skips during a project-wide run, whose Finished
            // handling publishes its own aggregate.
            if (_codeAnalysisService.IsModelInitialized && e.Fixes != null && !_logDiagnosis && e.HasModelChanged)
            {
                await UpdateErrorsInDocument(e.Fixes, e.DocumentPath);
            }
        }

        private string GetLocalInstallFolderName()
        {
            // A null or empty cache triggers the path to be rebuilt.
            if (!_localInstallFolderName.IsNullOrEmpty())
            {
                return _localInstallFolderName;
            }

            // The relative .local/install path is resolved against the project path.
            _localInstallFolderName = _fileSystem.Path.Combine(".local", "install").MakeAbsolute(_projectWrapper.GetProjectPath());
            return _localInstallFolderName;
        }

        public async Task<Void> AnalyzeProjectAsync()
        {
            // A request arriving while a run is still collecting is dropped, but Void is still
            // returned.
            if (!_logDiagnosis)
            {
                if (_omnisharpService.OmnisharpStatus == OmnisharpStatus.Started)
                {
                    await _omnisharpService.ReAnalyze(new ReAnalyzeRequest());
                }
                else
                {
                    await _omnisharpService.Initialize();
                }
            }

            return new Void();
        }

        public async Task<Void> CancelAnalyzeProject()
        {
            // Acts only during a run. The flag is cleared before publishing so later Diagnostic
            // events stop being aggregated. Unlike Finished, this path does not notify the proxy.
            if (_logDiagnosis)
            {
                _logDiagnosis = false;
                await CollectAndLogErrors();
            }

            return new Void();
        }

        /// <summary>
        /// The handler is async void, so exceptions cannot reach the event raiser; the catch below
        /// handles them.
        /// </summary>
        private async void OmnisharpService_EventReceived(object sender, EventPacket e)
        {
            try
            {
                if (e.Event == "BackgroundDiagnosticStatus")
                {
                    var backgroundMessageResult = JsonConvert.DeserializeObject<BackgroundDiagnosticStatusMessage>(e.Body.ToString());
                    // Started clears the previous run's errors and begins collecting. The checks
                    // below still run for the same event.
                    if (backgroundMessageResult.Status == BackgroundDiagnosticStatus.Started)
                    {
                        lock (_aggregateErrors)
                        {
                            _aggregateErrors.Clear();
                        }
                        _logDiagnosis = true;
                    }

                    if (_logDiagnosis)
                    {
                        if (backgroundMessageResult.Status == BackgroundDiagnosticStatus.Finished)
                        {
                            // `BuildResult` also pushes the errors to the errors service. The flag
                            // is cleared only after both awaits, so Diagnostic events arriving
                            // meanwhile are still aggregated.
                            var res = await BuildResult();
                            await _proxy.OnProjectAnalyzeFinished(res);
                            _logDiagnosis = false;
                        }

                        if (backgroundMessageResult.Status == BackgroundDiagnosticStatus.Progress)
                        {
                            // Progress is sent as files already processed. For example, 40 total
                            // with 15 remaining reports 25.
                            await _proxy.OnProjectAnalyzeUpdate(
                                backgroundMessageResult.NumberFilesTotal - backgroundMessageResult.NumberFilesRemaining);
                        }
                    }
                }

                if (_logDiagnosis && e.Event == "Diagnostic")
                {
                    foreach (var reading in JsonConvert.DeserializeObject<DiagnosticMessage>(e.Body.ToString()).Results)
                    {
                        // Skips files under the project's .local/install folder and file names
                        // starting with "~".
                        if (!GetLocalInstallFolderName().IsPathBaseOf(reading.FileName)
                            && !reading.FileName.StartsWith("~"))
                        {
                            var errors = reading
                                .QuickFixes
                                .Where(x => x.IsNonVerbose())
                                .ToList();

                            lock (_aggregateErrors)
                            {
                                // A file whose fixes are all verbose still gets an empty set. This
                                // lets `CollectAndLogErrors` remove its old errors from the list.
                                if (!_aggregateErrors.ContainsKey(reading.FileName))
                                {
                                    _aggregateErrors.Add(reading.FileName, new HashSet<QuickFix>(new QuickFixEqualityComparer()));
                                }

                                var fileErrors = _aggregateErrors[reading.FileName];
                                foreach (var error in errors)
                                {
                                    fileErrors.Add(error);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // On any failure during a run, the errors gathered so far are still sent so the
                // shell gets a finished notice. Collection then stops.
                if (_logDiagnosis)
                {
                    var res = await BuildResult();
                    await _proxy.OnProjectAnalyzeFinished(res);
                }

                e1.Trace();
                _logDiagnosis = false;
            }
        }

        /// <summary>
        /// Copies each file's set into a new read-only list under the lock, so publishing
        /// afterwards does not hold the lock.
        /// </summary>
        private Dictionary<string, IReadOnlyCollection<ErrorSource>> CollectErrors()
        {
            var errors = new Dictionary<string, IReadOnlyCollection<ErrorSource>>();
            lock (_aggregateErrors)
            {
                foreach (var err in _aggregateErrors)
                {
                    errors.Add(err.Key, err.Value
                                   .Select(x => new ErrorSource(
                                               x.Text,
                                               x.Id,
                                               x.GetErrorMessage(),
                                               x.FileName,
                                               x.GetError(),
                                               x.ErrorDetails()))
                                   .ToList()
                                   .AsReadOnly());
                }
            }

            return errors;
        }

        private async Task<ItemValidationResult> BuildResult()
        {
            var lst = await CollectAndLogErrors();
            // Details are stripped from the result sent to the proxy. This happens after the
            // errors were handed to the errors service.
            lst.ForEach(x =>
            {
                x.ErrorDetails = null;
            });
            // IsValid is always true; the findings are carried only in Errors.
            var report = new ItemValidationResult(true)
            {
                Errors = new ConcurrentBag<ErrorSource>(lst),
                IsValid = true
            };
            return report;
        }

        private async Task<List<ErrorSource>> CollectAndLogErrors()
        {
            var errors = CollectErrors();
            if (errors.Any())
            {
                foreach (var fileErrors in errors)
                {
                    // Each file's existing errors are replaced: removed, then re-added from this
                    // run.
                    await _errorsService.RemoveErrors(fileErrors.Key);
                    await _errorsService.AddErrors(fileErrors.Value);
                }
            }

            // Flattens all files' errors into one list, which is empty when nothing was collected.
            return errors.SelectMany(x => x.Value).ToList();
        }

        private async Task UpdateErrorsInDocument(List<QuickFix> quickFixes, string documentPath)
        {
            try
            {
                await _lock.WaitAsync();
                var filteredErrorList = quickFixes.Where(x => x.IsNonVerbose());
                // The document's errors are removed even when no fixes remain, so resolved errors
                // disappear from the list.
                await _errorsService.RemoveErrors(documentPath);
                if (filteredErrorList.Any())
                    await _errorsService.AddErrors(filteredErrorList.Select(x => new ErrorSource(
                                                                                x.Text,
                                                                                x.Id,
                                                                                x.GetErrorMessage(),
                                                                                x.FileName,
                                                                                x.GetError(),
                                                                                x.ErrorDetails()))
                                                                    .ToList()
                                                                    .AsReadOnly());
            }
            finally
            {
                _lock.Release();
            }
        }
    }
}
