/*
 * Collects workflow analyzer results for a command line run by writing each reported message's
 * fields into the execution context under keys that share one random GUID prefix per message.
 * SendMessages writes the messages and sets a received flag, and WorkCompleted waits on that flag
 * before raising its completion event. Job completion and process termination are passed on to
 * subscribers as events. Single messages sent through SendMesage are discarded.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Shared.Events;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Shared.Ipc;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CLI
{
    public class CliAnalyzerCallback : IStudioAnalyzerCallback
    {
        public CliAnalyzerCallback(ICommandLineExecutionContext cliExecutionContext)
        {
            _cliExecutionContext = cliExecutionContext;
        }

        public event EventHandler<WorkItem> JobCompletedHandler;
        public event EventHandler WorkCompletedHandler;
        public event EventHandler OnProcessTerminated;

        public Task SendMesage(AnalyzerMessage message)
        {
            return Task.CompletedTask;
        }

        public Task JobCompleted(WorkItem item)
        {
            JobCompletedHandler.SafeInvoke(this, item);

            return Task.CompletedTask;
        }

        public void OnJobStarted()
        {
        }

        #region IWorkflowAnalyzerCallback
        
        /// <summary>
        /// Each field is stored as "{guid}-{FieldName}", so the fields of one message can be
        /// grouped by prefix and separate messages never share keys.
        /// </summary>
        private void SetOutput(AnalyzerMessage message)
        {
            var guid = Guid.NewGuid();
            _cliExecutionContext.SetValue($"{guid}-{nameof(message.FilePath)}", message.FilePath);
            _cliExecutionContext.SetValue($"{guid}-{nameof(message.ErrorCode)}", message.ErrorCode);

            var item = string.Empty;
            // The Item value comes from the analyzer item first, then the activity display name,
            // then the workflow display name, and no Item key is written when none applies.
            // ActivityDisplayName gets its own key only in the first branch.
            if (message.Item != null)
            {
                item = $"{message.Item.Name}, of type {message.Item.Type}";
                _cliExecutionContext.SetValue($"{guid}-{nameof(message.ActivityDisplayName)}", message.ActivityDisplayName);
            }
            else if(!string.IsNullOrEmpty(message.ActivityDisplayName))
            {
                item = $"{message.ActivityDisplayName}, of type {AnalyzerItemType.Activity}";
            }
            else if (!string.IsNullOrEmpty(message.WorkflowDisplayName))
            {
                item = $"{message.WorkflowDisplayName}, of type Workflow";
            }

            if (!string.IsNullOrEmpty(item))
            {
                _cliExecutionContext.SetValue($"{guid}-Item", item);
            }
            
            _cliExecutionContext.SetValue($"{guid}-{nameof(message.ErrorSeverity)}", message.ErrorSeverity.ToString());
            _cliExecutionContext.SetValue($"{guid}-{nameof(message.Description)}", message.Description);
            _cliExecutionContext.SetValue($"{guid}-{nameof(message.Recommendation)}", message.Recommendation);
        }
        public Task SendMessages(AnalyzerMessage[] analyzerMessages)
        {
            foreach (var analyzerMessage in analyzerMessages)
            {
                // Messages with severity None produce no output.
                if (analyzerMessage.ErrorSeverity != ErrorSeverity.None)
                {
                    SetOutput(analyzerMessage);
                }
            }

            // Set even when the array is empty or every message was skipped, which ends the wait
            // in WorkCompleted.
            _hasReceivedMessages = true;
             
            return Task.CompletedTask;
        }

        public Task WorkCompleted()
        {
            // Polls once a second for at most five tries and blocks the calling thread. If
            // messages already arrived it still waits one second. With none it waits about five
            // seconds and then raises WorkCompletedHandler anyway.
            var tries = 5;
            while (tries > 0)
            {
                tries--;
                Task.Delay(1000).Wait();

                if(_hasReceivedMessages)
                    break;
            }

            WorkCompletedHandler?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
        
        public void HandleProcessTerminated()
        {
            // Completion is raised before termination, so subscribers that wait only for
            // completion are still released when the process ends.
            WorkCompletedHandler?.Invoke(this, EventArgs.Empty);
            OnProcessTerminated?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        private ICommandLineExecutionContext _cliExecutionContext;
        private bool _hasReceivedMessages;
    }
}
