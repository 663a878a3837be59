/*
 * Connects Studio's run and debugger commands to a robot job through a DebuggerProxy. The
 * constructor subscribes to the proxy's track, log and exception events. Track and exception
 * messages are stored in _lastBreakMessage, and each later locals, evaluation, assignment or
 * resume call asks that message for its IDebugger callback, so these calls act on the most recent
 * break. Before raising its own TrackReceived, OnFirstChanceException and JobCompleted events, the
 * bridge maps workflow paths and activity ids through the context converter. Dispose unsubscribes
 * from the proxy, and afterwards every job and debugger method throws ObjectDisposedException.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Activities.Contracts;
using UiPath.CoreIpc;
using UiPath.Models;
using UiPath.NuGet;
using UiPath.Service.Api;
using UiPath.Service.Api.Debugger;
using UiPath.Service.Api.Service.Models;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Logging;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Debugger.Common.Services;
using UiPath.Studio.Plugin.Workflow.Robot.Models;
using Package = UiPath.NuGet.Package;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Robot.Services
{
    internal class RobotStudioBridge : ILocalsProvider, IExpressionEvaluator, IExecutor, IDisposable
    {
        private readonly IProjectService _projectService;
        private readonly IWorkflowContextConverterService _workflowContextConverter;
        private readonly ITelemetryProvider _telemetryProvider;
        private readonly DebuggerProxy _proxy;
        private readonly IProfile _profile;
        private bool _isDisposed;
        /// <summary>
        /// The latest tracking or exception message from the proxy, and the source of the debugger
        /// callback for all break-time queries. It stays null until the first such message arrives.
        /// </summary>
        private Message _lastBreakMessage;

        public event EventHandler<JobCompletedArgs> JobCompleted;

        /// <summary>
        /// OnTrackReceived awaits these handlers, so handling of a track message is not complete
        /// until they finish.
        /// </summary>
        public event AsyncEventHandler<WorkflowTrackReceivedArgs> TrackReceived;

        public event EventHandler<ExceptionRecord> OnFirstChanceException;

        public RobotStudioBridge(
            DebuggerProxy proxy,
            IProjectService projectService,
            IWorkflowContextConverterService workflowContextConverter,
            ITelemetryProvider telemetryProvider,
            IProfile profile)
        {
            _projectService = projectService;
            _workflowContextConverter = workflowContextConverter;
            _telemetryProvider = telemetryProvider;
            _proxy = proxy;
            _profile = profile;

            // Messages are captured from construction onward. Dispose removes these same three
            // handlers.
            _proxy.TrackReceived += OnTrackReceived;
            _proxy.LogReceived += LogReceivedHandler;
            _proxy.ExceptionReceived += OnExceptionReceived;
        }

        /// <summary>
        /// Returns a completed task at once: the job runs in the background, and its end, whether
        /// success or failure, is reported only through JobCompleted.
        /// </summary>
        public Task StartJob(ExecuteJob job)
        {
            ThrowIfDisposed();

            var project = _projectService.CurrentProject;
            // Example: IsDebugging true with ActivitiesLogged false gives Info logging, because
            // Trace needs both flags. Highlighting likewise needs both IsDebugging and
            // ElementsHighlighted, and debug options with flow-control actions are sent only when
            // debugging. Assemblies and packages are taken from the current project at start time.
            // RunInChildSession chooses a new target session instead of the current one.
            var model = new JobModel
            {
                WorkflowFile = new WorkflowFileInfo(job.FilePath),
                ProjectName = project.DisplayName,
                RootProjectDirectory = project.Directory,
                FolderId = job.FolderId,
                FolderPath = job.FolderPath,
                DebugOptions = job.IsDebugging
                    ? new DebugOptions {FlowControlActions = job.FlowControlActions}
                    : null,
                ResumeInstanceId = job.PersistenceId,
                SettingsOverrides =
                {
                    LogLevel = job.ActivitiesLogged && job.IsDebugging ? LogLevel.Trace : LogLevel.Info,
                    // We avoid software keyboard being presented from StartJob Executor because it steals the focus from
                    // StudioProRuntime main window to SoftwareKeyboard window - which will cause the robot
                    // to be placed in the background of the main UiPath Studio window instead of coming to the
                    // foreground above UiPath Studio main window during debugging
                    LoginToConsole = false,
                    ResolutionWidth = 0,
                    ResolutionHeight = 0,
                    ResolutionDepth = 0
                },
                InstallResult = new InstallPackagesResult(
                    project.ReferencedAssemblies.ToArray(),
                    project.AllPackages.Select(
                        p =>
                        new Package(p.Id,
                            p.Version)).ToArray(),
                    UiPathUtils.ConfiguredPackagesFolder),
                HighlightElements = job.IsDebugging && job.ElementsHighlighted,
                InputArguments = job.InputArguments,
                InitiatedBy = _profile.ProfileKey.ToJobSource(),
                TargetSessionOverride = job.RunInChildSession
                    ? TargetSession.New
                    : TargetSession.Current
            };
            // The discard starts RunJob without awaiting it. RunJob catches exceptions itself, so
            // a failing run ends as a JobCompleted event rather than an exception here.
            _ = RunJob();
            return Task.CompletedTask;

            async Task RunJob()
            {
                try
                {
                    // A normal return, including a faulted run, goes through JobCompletedHandler.
                    var result = await _proxy.RunJob(model);
                    JobCompletedHandler(result);
                }
                catch (Exception ex)
                {
                    ex.Trace();
                    // When the run fails outright there is no job result, so the args carry the
                    // default Guid and a RobotError. A faulted workflow is reported with
                    // ProjectError instead.
                    var args = new JobCompletedArgs(default(Guid))
                    {
                        Error = new ErrorArgs(ex.Message, ex.ToString(), null, null, null, job.FilePath,
                            ExecutionErrorType.RobotError)
                    };
                    JobCompleted?.SafeInvoke(this, args);
                }
            }
        }

        /// <summary>
        /// Resumes from the last break through its debugger callback, passing the chosen error
        /// action. Failures are traced and swallowed, so the caller sees the resume as completed.
        /// </summary>
        public async Task ResumeJob(ErrorAction errorAction = UiPath.Activities.Contracts.ErrorAction.Default)
        {
            ThrowIfDisposed();

            try
            {
                await GetLastBreakCallback().ResumeDebugging(errorAction);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                // starting a new job to resume can have different errors that we don't want to show to the user
            }
        }

        /// <summary>
        /// Stops the running job through the proxy. As with resume, errors are only traced.
        /// </summary>
        public async Task CancelJob()
        {
            ThrowIfDisposed();

            try
            {
                await _proxy?.StopJob();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                // starting a new job to stop it can have different errors that we don't want to show to the user
            }
        }

        /// <summary>
        /// Removes the persisted state of a suspended job by its instance id. Errors are only
        /// traced.
        /// </summary>
        public async Task CancelSuspended(Guid instanceId)
        {
            ThrowIfDisposed();

            try
            {
                await _proxy?.RemovePersistenceFile(instanceId);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                // cancelling a job through CancelJob executor can have different errors that we don't want to show to the user
            }
        }

        /// <summary>
        /// Relies on a break message having arrived. Makes four sequential calls on that break's
        /// debugger (variables, arguments, previous properties and current properties) and keeps
        /// only each entry's inner Value. Current properties are then added to result.Properties
        /// under keys passed through CurrentTrackRecord.FormatProperty.
        /// </summary>
        public async Task<LocalsDictionary> GetLocalsAsync(CancellationToken cancellationToken = default)
        {
            ThrowIfDisposed();

            var locals = await GetLastBreakCallback().GetVariables(cancellationToken);
            var args = await GetLastBreakCallback().GetArguments(cancellationToken);
            var previousProperties = await GetLastBreakCallback().GetPreviousProperties(cancellationToken);
            var currentProperties = await GetLastBreakCallback().GetCurrentProperties(cancellationToken);

            var result = new LocalsDictionary(
                locals.ToDictionary(loc => loc.Key, loc => loc.Value.Value),
                previousProperties.ToDictionary(prop => prop.Key, prop => prop.Value.Value),
                args.ToDictionary(arg => arg.Key, arg => arg.Value.Value)
            );

            foreach (var pair in currentProperties)
                result.Properties.Add(CurrentTrackRecord.FormatProperty(pair.Key), pair.Value.Value);
            return result;
        }

        /// <summary>
        /// Evaluates at the last break. Cancellation is rethrown so callers can stop waiting. Any
        /// other failure becomes the result's Error, preferring the inner exception's message, so
        /// Success turns false instead of an exception reaching the caller.
        /// </summary>
        public async Task<ExpressionResult> EvaluateExpressionAsync(
            string expression,
            CancellationToken cancellationToken = default)
        {
            ThrowIfDisposed();

            var result = new ExpressionResult();
            try
            {
                var value = await GetLastBreakCallback().EvaluateExpression(expression, cancellationToken);
                result.Update(value);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                result.Error = ex.InnerException?.Message ?? ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Assigns fromExpression to toExpression at the last break and reports the value the
        /// debugger returns. Errors and cancellation are handled as in EvaluateExpressionAsync.
        /// </summary>
        public async Task<ExpressionResult> EvaluateAssignmentExpressionAsync(
            string toExpression,
            string fromExpression,
            CancellationToken cancellationToken = default)
        {
            ThrowIfDisposed();

            var result = new ExpressionResult();
            try
            {
                var value = await GetLastBreakCallback().SetValue(toExpression, fromExpression, cancellationToken);
                result.Update(value);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                result.Error = ex.InnerException?.Message ?? ex.Message;
            }

            return result;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// A second call does nothing. The proxy itself is not disposed here; it is only
        /// unsubscribed from, and only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    _proxy.TrackReceived -= OnTrackReceived;
                    _proxy.LogReceived -= LogReceivedHandler;
                    _proxy.ExceptionReceived -= OnExceptionReceived;
                }
                _isDisposed = true;
            }
        }

        private void ThrowIfDisposed()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(nameof(RobotStudioBridge));
            }
        }

        /// <summary>
        /// Each call reads the field anew, so a message arriving between the awaits in
        /// GetLocalsAsync switches the later calls to the newer break.
        /// </summary>
        private IDebugger GetLastBreakCallback() => _lastBreakMessage.GetCallback<IDebugger>();

        /// <summary>
        /// Records the exception stop as the current break first, so locals and evaluation then
        /// target it. The record is converted in place before subscribers, the output log and
        /// telemetry see it.
        /// </summary>
        private void OnExceptionReceived(object sender, Message<ExceptionRecord> exceptionMessage)
        {
            _lastBreakMessage = exceptionMessage;
            var exceptionRecord = exceptionMessage.Payload;
            FilterExceptionRecord(exceptionRecord);

            OnFirstChanceException?.Invoke(this, exceptionRecord);

            // ActivityInfo may be null, for instance after FilterExceptionRecord cleared it, in
            // which case the name part of the message is empty.
            OutputLogger.WriteMessage(new LogEventArgs(DateTime.Now, $"{exceptionRecord.ActivityInfo?.Name}: {exceptionRecord.Error.Message}", LogLevel.Error));
            // Telemetry carries only the activity type name and the error type, not the message
            // text.
            _telemetryProvider.FireEvent("RuntimeError", ("RuntimeError", (object)new RuntimeErrorTelemetryObject
            {
                ActivityType = exceptionRecord.ActivityInfo?.TypeName,
                Error = exceptionRecord.Error.Type
            }));
        }

        /// <summary>
        /// Does nothing without a converter. Otherwise the file path is always replaced. A
        /// non-empty converted activity id rebuilds ActivityInfo with the same name, instance id
        /// and type but the new id, and an empty one clears ActivityInfo.
        /// </summary>
        private void FilterExceptionRecord(ExceptionRecord exceptionRecord)
        {
            if (_workflowContextConverter.HasConverter)
            {
                var convertedContext = _workflowContextConverter.Convert((exceptionRecord.WorkflowFilePath, exceptionRecord.ActivityId));
                exceptionRecord.WorkflowFilePath = convertedContext.Workflow;
                if (!string.IsNullOrEmpty(convertedContext.ActivityId))
                {
                    var convertedActivityInfo = exceptionRecord.ActivityInfo;
                    exceptionRecord.ActivityInfo = new ActivityInfo(convertedActivityInfo.Name, convertedContext.ActivityId,
                        convertedActivityInfo.InstanceId, convertedActivityInfo.TypeName);
                }
                else
                {
                    // If the exception happens in the host file as a result of a GenericActivity trying to call an override method
                    // of the base class (based on the overload string) e.g. Invoke .NET Code Activity,
                    // we don't want to set a highlight
                    exceptionRecord.ActivityInfo = null;
                }
            }
        }

        private void LogReceivedHandler(object sender, LogEventArgs e)
        {
            OutputLogger.WriteMessage(e);
        }

        /// <summary>
        /// Updates the break before raising TrackReceived, so handlers that query locals get this
        /// message's callback. The handler is copied to a local so a concurrent unsubscribe cannot
        /// null it between the check and the call.
        /// </summary>
        private async Task OnTrackReceived(object sender, TrackReceivedArgs eventArgs)
        {
            _lastBreakMessage = eventArgs.Message;
            var args = new WorkflowTrackReceivedArgs(eventArgs);
            FilterRecord(args);
            var handler = TrackReceived;
            if (handler != null)
            {
                await AsyncEventInvoker.SafeInvokeAsync(handler, this, args);
            }
        }

        /// <summary>
        /// Unlike the exception path, the converted activity id is copied even when empty, and the
        /// converter's hidden flag is passed on to subscribers. The executor's record is modified
        /// in place.
        /// </summary>
        private void FilterRecord(WorkflowTrackReceivedArgs eventArgs)
        {
            if (_workflowContextConverter.HasConverter)
            {
                var record = eventArgs.ExecutorArgs.Record;
                var convertedContext = _workflowContextConverter.Convert((record.WorkflowFilePath, record.ActivityId));
                record.WorkflowFilePath = convertedContext.Workflow;
                record.ActivityId = convertedContext.ActivityId;
                eventArgs.IsHidden = convertedContext.IsHidden;
            }
        }

        /// <summary>
        /// Success is true only for the Successful status. Only Faulted attaches an error, with the
        /// faulted workflow and activity mapped through the converter and the exception written to
        /// the output log. Any other status reports failure without error details, and SuspendedId
        /// is passed through unchanged.
        /// </summary>
        private void JobCompletedHandler(RunJobResult e)
        {
            var args = new JobCompletedArgs(e.Status == CompletedStatus.Successful, e.SuspendedId);
            if (e.Status == CompletedStatus.Faulted)
            {
                var exception = e.Exception;
                var faultedDetails = e.FaultedDetails;
                // FaultedDetails may be null, in which case a null path and id are passed to
                // Convert.
                var convertedContext = _workflowContextConverter.Convert((faultedDetails?.WorkflowFile, faultedDetails?.ActivityId));
                args.Error = new ErrorArgs(exception.Message, exception.ToString(), exception.Type, convertedContext.ActivityId,
                    faultedDetails?.DisplayName, convertedContext.Workflow, ExecutionErrorType.ProjectError);
                OutputLogger.WriteMessage(new LogEventArgs(DateTime.Now, exception.ToString(),
                    LogLevel.Error));
            }

            JobCompleted?.SafeInvoke(this, args);
        }
    }
}
