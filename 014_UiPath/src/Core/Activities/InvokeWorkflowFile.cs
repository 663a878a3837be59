/*
 * Runs another workflow file as a child of the current activity, either inside this process
 * through a WorkflowApplication or in a separate process through an agent job. BeginExecute
 * resolves the file path, collects the values of non-Out arguments and picks a route. Both routes
 * settle a TaskCompletionSource through WorkflowCompleted, which also invokes the async callback.
 * EndExecute then restores the parent's log fields, rethrows or swallows a failure, marks
 * cancellation and copies the child's outputs back into the Arguments dictionary. A
 * CancellationTokenSource kept in the context's UserState links Cancel to whichever route is
 * running.
 */
using System;
using System.Activities;
using System.Activities.Tracking;
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using UiPath.Core.Activities.Properties;
using UiPath.Core.Workflow;
using UiPath.Models;
using UiPath.Shared;
using Activity = System.Activities.Activity;

namespace UiPath.Core.Activities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
    public class InvokeWorkflowFile : AsyncCodeActivity
    {
        #region Fields

        /// <summary>
        /// Snapshot of the parent's log fields, set only by the in-process route before the child
        /// runs; EndExecute writes it back into the shared settings dictionary.
        /// </summary>
        Dictionary<string, object> _logFields;
        const string LogFieldsKey = "LogFields";
        #endregion


        #region Properties

        /// <summary>
        /// The WorkflowFileName full path to execute
        /// </summary>
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> WorkflowFileName { get; set; }

        /// <summary>
        /// Flag for fail on exception
        /// </summary>
        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        /// <summary>
        /// The workflow arguments Name/Value dictionary
        /// </summary>
        [Category("Input")]
        [Browsable(true)]
        public Dictionary<string, Argument> Arguments { get; set; }

        /// <summary>
        /// flag for running the workflow in an isolated process
        /// </summary>
        [Category("Input")]
        [DisplayName("Isolated")]
        public bool UnSafe { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public InvokeWorkflowFile()
        {
            Arguments = new Dictionary<string, Argument>();
        }

        /// <summary>
        /// Turns every Arguments entry into a runtime argument named by its key, with the entry's
        /// type and direction, and binds it, so BeginExecute and EndExecute can read and set the
        /// entries through the context.
        /// </summary>
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            foreach (var key in Arguments.Keys)
            {
                var arg = Arguments[key];
                var runtimeArg = new RuntimeArgument(key, arg.ArgumentType, arg.Direction);

                metadata.Bind(arg, runtimeArg);
                metadata.AddArgument(runtimeArg);
            }
        }
        #endregion

        #region Protected Methods

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            try
            {
                var workflowFilename = WorkflowFileName.Get(context);

                // A name without an extension is trimmed and given .xaml, so "Main" becomes
                // "Main.xaml"; a name that already has an extension is not trimmed.
                if (Utils.IsNullOrEmpty(Path.GetExtension(workflowFilename)))
                {
                    workflowFilename = workflowFilename.Trim();
                    workflowFilename += ".xaml";
                }

                // A relative or missing file is resolved against the current directory; for a
                // rooted path Path.Combine returns that path unchanged, so only relative names are
                // altered.
                if (!File.Exists(workflowFilename) || !Path.IsPathRooted(workflowFilename))
                {
                    workflowFilename = Path.Combine(Environment.CurrentDirectory, workflowFilename);
                }

                // In and InOut values are passed to the child as inputs; Out arguments are skipped
                // because the child supplies them.
                var inArgs = new Dictionary<string, object>();
                foreach (KeyValuePair<string, Argument> kv in Arguments)
                {
                    if (kv.Value.Direction != ArgumentDirection.Out)
                    {
                        inArgs.Add(kv.Key, kv.Value.Get(context));
                    }
                }

                var extension = context.GetExtension<Dictionary<string, object>>();
                // InvokeWorkflowInteractive always runs out of process, even if its UnSafe flag is
                // turned off after construction.
                if(UnSafe || this is InvokeWorkflowInteractive)
                    return ExecuteOutOfProcess(context, callback, workflowFilename, inArgs, state, extension);
                
                return ExecuteInProcess(context, callback, workflowFilename, inArgs, state, extension);
            }
            catch (Exception ex)
            {
                // A failure while preparing the run becomes a faulted task reported through the
                // callback, so EndExecute treats it like any child failure, including
                // ContinueOnError.
                var taskCompletionSource = new TaskCompletionSource<InvokeCompletedArgs>(state);
                taskCompletionSource.TrySetException(ex);

                callback?.Invoke(taskCompletionSource.Task);
                return taskCompletionSource.Task;
            }
        }

        private IAsyncResult ExecuteInProcess(AsyncCodeActivityContext context, AsyncCallback callback, string workflowFile, Dictionary<string, object> inArgs, object state, Dictionary<string, object> executionSettings)
        {            
            var trackingParticipant = context.GetExtension<TrackingParticipant>();
            var wfReader = context.GetExtension<IWorkflowReader>();
            var testDataResults = context.GetExtension<List<bool>>();

            var taskCompletionSource = new TaskCompletionSource<InvokeCompletedArgs>(state);

            WorkflowApplication wfApplication = null;

            var identity = new WorkflowIdentity { Name = workflowFile };

            Activity workflow;
            // With a workflow reader extension, the file is loaded through the reader and the
            // reader is passed on to the child. Otherwise the XAML is loaded directly and named
            // after the file without its extension.
            if (wfReader != null)
            {
                workflow = wfReader.Load(workflowFile);
                wfApplication = new WorkflowApplication(workflow, inArgs, identity);
                wfApplication.Extensions.Add(wfReader);
            }
            else
            {
                var workflowName = Path.GetFileNameWithoutExtension(workflowFile);
                workflow = ActivityXamlServices.Load(workflowFile);
                workflow.DisplayName = workflowName;
                wfApplication = new WorkflowApplication(workflow, inArgs, identity);
            }

            if (executionSettings != null && executionSettings.ContainsKey(LogFieldsKey))
            {
                // Copied now so EndExecute can restore the parent's values after the child, which
                // shares the same settings dictionary, has run.
                _logFields = new Dictionary<string, object>(executionSettings[LogFieldsKey] as Dictionary<string, object>);
            }

            if (executionSettings != null) wfApplication.Extensions.Add(executionSettings);
                        
            if (testDataResults != null) wfApplication.Extensions.Add(testDataResults);

            wfApplication.OnUnhandledException = (arg) =>
            {
                // Exceptions from a nested invoke activity keep their source with that activity's
                // display name in front, so an inner source "Inner" raised through "Outer" becomes
                // "Outer: Inner". Any other activity type, subclasses included, replaces the
                // source with its display name. Terminating makes Completed fire with the
                // exception as TerminationException.
                if (arg.ExceptionSource.GetType() == typeof(InvokeWorkflowFile) || arg.ExceptionSource.GetType() == typeof(InvokeWorkflowInteractive))
                {
                    arg.UnhandledException.Source = arg.ExceptionSource.DisplayName + ": " + arg.UnhandledException.Source;
                }
                else
                {
                    arg.UnhandledException.Source = arg.ExceptionSource.DisplayName;
                }
                return UnhandledExceptionAction.Terminate;
            };

            wfApplication.Completed = (arg) =>
            {
                WorkflowCompleted(callback, taskCompletionSource, new InvokeCompletedArgs
                {
                    Error = arg.TerminationException,
                    Output = arg.Outputs,
                    WorkflowFile = workflowFile,
                    State = arg.CompletionState
                });
            };

            wfApplication.Aborted = (arg) =>
            {
                // An aborted child is reported as faulted, with the abort reason as its error.
                WorkflowCompleted(callback, taskCompletionSource, new InvokeCompletedArgs
                {
                    Error = arg.Reason,
                    State = ActivityInstanceState.Faulted
                });
            };

            if (trackingParticipant != null)
            {
                wfApplication.Extensions.Add(trackingParticipant);
            }

            // The token source is stored in UserState for Cancel; cancelling it asks the child
            // application to cancel.
            var cancellationTokenSource = new CancellationTokenSource();
            context.UserState = cancellationTokenSource;
            cancellationTokenSource.Token.Register(() =>
            {
                wfApplication.BeginCancel(_ => { }, null);
            });

            // The child starts from the WPF application's dispatcher at Background priority and
            // takes that thread's synchronization context, so its activities run on the UI thread.
            // An invalid workflow is rethrown with a message naming the workflow.
            Application.Current.Dispatcher.Invoke(() =>
            {
                wfApplication.SynchronizationContext = SynchronizationContext.Current;

                try
                {
                    wfApplication.BeginRun(_ => { }, state);
                }
                catch (InvalidWorkflowException ex)
                {
                    throw new Exception(string.Format(Resources.InvokeInvalidWorkflowMessage, workflow.DisplayName), ex);
                }
            }, DispatcherPriority.Background);

            return taskCompletionSource.Task;
        }

        private IAsyncResult ExecuteOutOfProcess(AsyncCodeActivityContext context, AsyncCallback callback, string workflowFile, Dictionary<string, object> inArgs, object state, Dictionary<string, object> executionSettings)
        {
            var taskCompletionSource = new TaskCompletionSource<InvokeCompletedArgs>(state);

            var debugMode = false;
            var parentId = Guid.Empty;
            var internalCredId = Guid.Empty;
            var robotId = Guid.Empty;

            if (executionSettings != null)
            {
                // DebugMode must hold a bool when present. Each identifier that is missing or
                // fails to parse stays Guid.Empty.
                debugMode = executionSettings.ContainsKey("DebugMode") && (bool)executionSettings["DebugMode"];
                
                if(executionSettings.ContainsKey("ParentId")) 
                    Guid.TryParse(executionSettings["ParentId"].ToString(), out parentId);

                if (executionSettings.ContainsKey("InternalCredentialId"))
                    Guid.TryParse(executionSettings["InternalCredentialId"].ToString(), out internalCredId);

                if (executionSettings.ContainsKey("RobotId"))
                    Guid.TryParse(executionSettings["RobotId"].ToString(), out robotId);
            }

            // Interactive invokes, and any process outside session 0, create LocalService jobs;
            // only a non-interactive invoke running in session 0 creates a LocalUser job.
            var job = new JobModel
            {
                WorkflowFile = new WorkflowFileInfo(workflowFile),
                InputArguments = inArgs,
                IsChildWorkflow = true,
                Debug = debugMode,
                Extension = executionSettings,
                ParentId = parentId,
                InternalCredentialId = internalCredId,
                RobotId = robotId,
                Type = this is InvokeWorkflowInteractive || Process.GetCurrentProcess().SessionId != 0?
                                        JobType.LocalService :
                                        JobType.LocalUser
            };

            // The virtual hook fills the job's ExecutionSettings; the base version leaves them
            // null.
            SetSessionInfo(job);
            var agentProxy = new AgentProxy();
            var cancellationTokenSource = new CancellationTokenSource();
            context.UserState = cancellationTokenSource;
            cancellationTokenSource.Token.Register(() =>
            {
                agentProxy.Cancel();
            });

            // The handler is attached before StartJob, so a job that finishes quickly still
            // settles the task.
            agentProxy.InvokeCompleted += (sender, e) => WorkflowCompleted(callback, taskCompletionSource, e);
            
            agentProxy.StartJob(job);

            return taskCompletionSource.Task;
        }

        private static void WorkflowCompleted(AsyncCallback callback, TaskCompletionSource<InvokeCompletedArgs> taskCompletionSource, InvokeCompletedArgs e)
        {
            // Cancellation takes precedence over any error. An error counts only when its message
            // is not blank; otherwise the run is treated as a success. The faulted file and
            // activity id are copied into the exception's Data. TrySet calls leave the outcome
            // unchanged if a second report arrives.
            if (e.State == ActivityInstanceState.Canceled)
            {
                taskCompletionSource.TrySetCanceled();
            }
            else if (e.Error != null && !string.IsNullOrWhiteSpace(e.Error.Message))
            {
                if (e.FaultedWorkflowFile != null) e.Error.Data["WorkflowFile"] = e.FaultedWorkflowFile;
                if (e.FaultedActivityId != null) e.Error.Data["ActivityId"] = e.FaultedActivityId;

                taskCompletionSource.TrySetException(e.Error);
            }
            else
            {
                taskCompletionSource.TrySetResult(e);
            }

            callback?.Invoke(taskCompletionSource.Task);
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var task = (Task<InvokeCompletedArgs>)result;

            if (task == null)
                return;

            // Replaces the parent's log fields with the snapshot taken before the child ran,
            // undoing any changes the child made to the shared dictionary.
            if (_logFields != null)
            {
                var execSettings = context.GetExtension<Dictionary<string, object>>();
                if (execSettings != null && execSettings.ContainsKey(LogFieldsKey))
                {
                    var logFields = execSettings[LogFieldsKey] as Dictionary<string, object>;
                    logFields.Clear();

                    foreach (var logField in _logFields)
                        logFields[logField.Key] = logField.Value;
                }
            }

            if (task.IsFaulted)
            {
                // The task's inner exception is rethrown unless ContinueOnError is true; in that
                // case the failure is swallowed and no outputs are copied.
                if (!ContinueOnError.Get(context))
                {
                    var ex = task.Exception.InnerException;
                    throw ex;
                }
                return;
            }

            // A cancellation requested on the parent also marks this activity canceled, even if
            // the child completed.
            if (task.IsCanceled || context.IsCancellationRequested)
            {
                context.MarkCanceled();
                return;
            }

            if (task.Result == null)
                return;

            var outArgs = task.Result.Output;
            if (outArgs != null && outArgs.Any())
            {
                foreach (var kv in outArgs)
                {
                    // Outputs whose names are not in Arguments are ignored. A value whose type
                    // neither equals nor is assignable to the argument's type goes through
                    // DeserializeArgument first; null and compatible values are set as they are.
                    if (Arguments.ContainsKey(kv.Key))
                    {
                        var argType = Arguments[kv.Key].ArgumentType;

                        if (kv.Value != null && kv.Value.GetType() != argType && !argType.IsAssignableFrom(kv.Value.GetType()))
                        {
                            Arguments[kv.Key].Set(context, kv.Value.DeserializeArgument(argType));
                        }
                        else
                        {
                            Arguments[kv.Key].Set(context, kv.Value);
                        }
                    }
                }
            }
        }

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            // UserState is still null when preparation failed before a route stored its token
            // source, which is why the call is conditional.
            var cancellationTokenSource = (CancellationTokenSource)context.UserState;
            cancellationTokenSource?.Cancel();

            base.Cancel(context);
        }

        /// <summary>
        /// Sends no session settings with the job; InvokeWorkflowInteractive overrides this.
        /// </summary>
        protected virtual void SetSessionInfo(JobModel job)
        {
            job.ExecutionSettings = null;
        }
        #endregion
    }
}
