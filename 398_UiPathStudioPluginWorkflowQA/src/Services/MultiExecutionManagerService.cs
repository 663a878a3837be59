/*
 * Runs test cases in batches on top of the single-run execution manager. It can run one test case
 * repeatedly with a different set of input arguments each time, or run a list of test case project
 * items one after another. Documents are opened if needed and validated first, and a load or
 * validation failure shows a message box and runs nothing. During a batch, handlers on the
 * manager's ErrorReceived and StopRequested events set local flags, the loop stops after the run
 * in which either fires, and finally blocks detach the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Execution.Services;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    public class MultiExecutionManagerService : IMultiExecutionManagerService
    {
        private readonly IDocumentService _documentService;
        private readonly IExecutionManagerService _executionManager;
        private readonly IExecutionValidationService _executionValidationService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IErrorsServicesRepository _errorsServicesRepository;
        private readonly ILoadingFormService _loadingFormService;

        public bool IsAvailable => _executionManager.IsAvailable;

        public MultiExecutionManagerService(
            IDocumentService documentService,
            IExecutionManagerService executionManager,
            IExecutionValidationService executionValidationService,
            IDispatcherService dispatcherService,
            IMessageBoxService messageBoxService,
            IErrorsServicesRepository errorsServicesRepository,
            ILoadingFormService loadingFormService)
        {
            this._documentService = documentService;
            this._executionManager = executionManager;
            this._executionValidationService = executionValidationService;
            this._dispatcherService = dispatcherService;
            this._messageBoxService = messageBoxService;
            this._errorsServicesRepository = errorsServicesRepository;
            this._loadingFormService = loadingFormService;
        }

        public bool CanExecuteTestCaseWithDataVariation(
            ExecutionCommand command,
            IDocument testCase)
        {
            // Only the command and the document are checked; the argument sets play no part.
            return _executionManager.CanExecuteCommand(
                command,
                testCase);
        }

        public async Task ExecuteTestCaseWithDataVariation(
            ExecutionCommand command,
            IDocument testCase,
            IEnumerable<IDictionary<string, object>> inputArgumentsList)
        {
            // The test case is validated once here, and each run below sets ShouldValidateFile to
            // false so validation is not repeated per argument set.
            var documentsToValidate = await ValidateDocuments(new List<IDocument> { testCase });
            // ValidateDocuments returns null for failed, invalid, canceled or unrecognized
            // outcomes, so any of these ends the call before any run.
            if (documentsToValidate == null || documentsToValidate.Count() != 1)
            {
                return;
            }

            var success = true;
            var stopRequested = false;

            // Local functions capture success and stopRequested so the event handlers can report
            // back to the loop. Being named, the same delegates can be removed in finally.
            void ErrorEventHandler(object s, ErrorArgs e)
            {
                success = false;
            }

            void StopRequestedEventHandler(object s, EventArgs e)
            {
                stopRequested = true;
            }

            try
            {
                // Removing the handlers in finally keeps them off the shared execution manager
                // once the batch ends, including when a run throws.
                _executionManager.ErrorReceived += ErrorEventHandler;
                _executionManager.StopRequested += StopRequestedEventHandler;

                foreach (var inputArgument in inputArgumentsList)
                {
                    // First and Last are compared by reference against the list. With three
                    // argument sets, run one is flagged first, run three last and run two neither;
                    // a single set gets both flags.
                    var executionParams = new ExecutionParameters
                    {
                        FirstExecutionInBatch = inputArgument == inputArgumentsList.First(),
                        LastExecutionInBatch = inputArgument == inputArgumentsList.Last(),
                        WaitForCompletion = true,
                        InputArguments = inputArgument,
                        ShouldValidateFile = false
                    };

                    await _executionManager.ProcessExecutionCommand(command, testCase, executionParams);

                    // The flags are read after each run's await returns, so a stop or error raised
                    // during that run prevents the next argument set from running.
                    if (stopRequested || !success)
                    {
                        break;
                    }
                }
            }
            finally
            {
                _executionManager.StopRequested -= StopRequestedEventHandler;
                _executionManager.ErrorReceived -= ErrorEventHandler;
            }
        }


        public bool CanLoadAndExecuteTestCases(ExecutionCommand command, IEnumerable<TestCaseFileProjectItem> items)
        {
            // The first item the manager cannot run makes the result false. An empty sequence
            // yields true.
            foreach (var item in items)
            {
                if (!_executionManager.CanExecuteCommand(command, item))
                    return false;
            }

            return true;
        }

        public async Task LoadAndExecuteTestCases(ExecutionCommand command, IEnumerable<TestCaseFileProjectItem> items)
        {
            var success = true;
            var stopRequested = false;

            // Null means loading or validation failed or was canceled, and any error has already
            // been shown.
            var documentsToExecute = await LoadAndValidateTestCases(items);
            if (documentsToExecute == null)
                return;

            void ErrorEventHandler(object s, ErrorArgs e)
            {
                success = false;
            }

            void StopRequestedEventHandler(object s, EventArgs e)
            {
                stopRequested = true;
            }

            try
            {
                _executionManager.ErrorReceived += ErrorEventHandler;
                _executionManager.StopRequested += StopRequestedEventHandler;

                foreach (var documentToExecute in documentsToExecute)
                {
                    // No InputArguments are set for these runs, unlike the data-variation batch.
                    var executionParams = BuildExecutionParameters(documentToExecute, documentsToExecute);
                    await _executionManager.ProcessExecutionCommand(command, documentToExecute, executionParams);

                    if (stopRequested || !success)
                        break;
                }
            }
            finally
            {
                _executionManager.StopRequested -= StopRequestedEventHandler;
                _executionManager.ErrorReceived -= ErrorEventHandler;
            }
        }

        /// <summary>
        /// Marks batch boundaries by comparing references with the first and last document; for a
        /// single document both flags are true.
        /// </summary>
        private ExecutionParameters BuildExecutionParameters(IDocument document, IEnumerable<IDocument> documents)
        {
            return new ExecutionParameters
            {
                WaitForCompletion = true,
                ShouldValidateFile = false,
                FirstExecutionInBatch = document == documents.First(),
                LastExecutionInBatch = document == documents.Last()
            };
        }

        private async Task<IEnumerable<IDocument>> LoadAndValidateTestCases(IEnumerable<TestCaseFileProjectItem> items)
        {
            var documents = await LoadDocuments(items);

            // A count mismatch means not every item produced a document, so the batch is abandoned
            // rather than partially run.
            if (documents == null || items.Count() != documents.Count())
                return null;

            return await ValidateDocuments(documents);
        }

        private async Task<IEnumerable<IDocument>> ValidateDocuments(IEnumerable<IDocument> documents)
        {
            var validationResult = await _executionValidationService.ValidateAsync(documents);

            // Failed and InvalidArguments show the validation message in an error box, while
            // Canceled and any other status return null without a message.
            switch (validationResult.ValidationOperationStatus)
            {
                case ValidationOperationStatus.Success:
                    return documents;
                case ValidationOperationStatus.Failed:
                case ValidationOperationStatus.InvalidArguments:

                    ShowError(new ErrorArgs(UiPath.Studio.App.Desktop.LocalizationResources.strings.ValidateWorkflow_IsNotValidMessage, validationResult.ValidationMessage));
                    return null;

                case ValidationOperationStatus.Canceled:
                    return null;

                default:
                    return null;
            }
        }

        private async Task<IEnumerable<IDocument>> LoadDocuments(IEnumerable<TestCaseFileProjectItem> items)
        {
            var documents = new List<IDocument>();

            // Counts documents obtained so far and drives the progress value.
            var openedDocuments = 0;
            using (var cts = new CancellationTokenSource())
            {
                // The loader runs inside a loading form that is given the same
                // CancellationTokenSource. The loop checks it before each item, so canceling ends
                // loading with null.
                return await _loadingFormService.ShowLoadingForm(UiPath.Studio.Plugin.Workflow.LocalizationResources.strings.LoadingDocumentStatus, async (onProgressChanged) =>
                {
                    try
                    {
                        onProgressChanged(openedDocuments, null);
                        foreach (var item in items)
                        {
                            if (cts.IsCancellationRequested)
                            {
                                return null;
                            }

                            // An already open document whose file path matches the item's location
                            // is reused instead of being opened again.
                            var document = _documentService.Documents.FirstOrDefault(d => d.FilePath.IsPathEqual(item.Location));
                            if (document == null)
                            {
                                try
                                {
                                    document = await _documentService.OpenAsync(new OpenInformation { Path = item.Location });
                                }
                                catch (Exception ex)
                                {
                                    ex.Trace();
                                    // An open failure is traced, reported as a validation error
                                    // naming the file, and ends loading with null.
                                    ShowError(new ErrorArgs(Plugin.Workflow.LocalizationResources.strings.DocumentNotLoaded_Status, ex.Message, null, null, null,item.Location, ExecutionErrorType.Validation));
                                    return null;
                                }

                            }

                            // Reached when OpenAsync returned null without throwing; it is
                            // reported the same way but without an exception message.
                            if (document == null)
                            {
                                var file = item.Location;
                                ShowError(new ErrorArgs(Plugin.Workflow.LocalizationResources.strings.DocumentNotLoaded_Status, null, null, null, null,file, ExecutionErrorType.Validation));
                                return null;
                            }
                            documents.Add(document);
                            openedDocuments++;
                            // Progress is a whole-number percentage. With three items it moves
                            // through 0, 33, 66 and 100.
                            onProgressChanged(openedDocuments * 100 / items.Count(), null);
                        }
                        return documents;

                    }
                    catch (Exception ex)
                    {
                        // Any other exception in the loop is traced and reported without a file
                        // path.
                        ex.Trace();
                        ShowError(new ErrorArgs(Plugin.Workflow.LocalizationResources.strings.DocumentNotLoaded_Status, ex.Message, null, null, null, null, ExecutionErrorType.Validation));
                        return null;
                    }
                }, cts, true);
            }
        }

        private void ShowError(ErrorArgs e)
        {
            if (e is null)
            {
                return;
            }

            IMessageBoxBuilder builder = null;
            // Validation and Runtime errors get an error box with a matching title; any other
            // error type gets no box.
            switch (e.ErrorType)
            {
                case ExecutionErrorType.Validation:
                    builder = _messageBoxService.Error(e.ToFriendlyString(), Plugin.Workflow.LocalizationResources.strings.ExecutionCouldNotBeStarted);
                    break;
                case ExecutionErrorType.Runtime:
                    builder = _messageBoxService.Error(e.ToFriendlyString(), Plugin.Workflow.LocalizationResources.strings.ExecutionErrorAtRuntime);
                    break;
            }

            // The box is shown through the dispatcher with BeginInvoke, so ShowError returns
            // without waiting for the user to close it.
            _dispatcherService.BeginInvoke(() =>
               {
                   builder?.WithDetails(e.ErrorDetails)?.Show();

                   // When the error type is the enum's default value, the errors panel is also
                   // given focus.
                   if (e.ErrorType == default(ExecutionErrorType))
                   {
                       _errorsServicesRepository.FocusErrors();
                   }
               }, true);
        }
    }
}
