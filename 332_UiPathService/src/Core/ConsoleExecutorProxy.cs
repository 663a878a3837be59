/*
 * Runs a job as a dotnet child process and turns its console output into JSON log entries. Start
 * asks the dispatcher, through an AvailableMsg, for the JobModel of this proxy's Id. It copies
 * that model into the execution properties, builds the command line and starts the process.
 * OnBeforeStart points the working directory at the workflow folder and hooks stdout and stderr.
 * Each non-empty line then becomes an Information or Error entry through LogText, and a successful
 * run is reported as an ExecutorCompleted message.
 */
using System;
using System.Diagnostics;

using System.IO;
using System.Threading.Tasks;
using UiPath.Activities.Contracts;
using UiPath.Executor;
using UiPath.Models;
using UiPath.NuGet;
using UiPath.Service.Core;
using UiPath.Service.Impl;
using UiPath.Service.Messages;
using UiPath.Service.Utils;
using UiPath.Shared;

namespace UiPath.Service.Core
{
    public class ConsoleExecutorProxy : ExecutorProxy
    {
        /// <summary>
        /// Filled from the job model in Start and passed to JsonLogComposer with every log line.
        /// </summary>
        private readonly ExecutionInfoProvider _executionProperties = new ExecutionInfoProvider();
        private JobModel _jobModel;

        public ConsoleExecutorProxy(IMessageDispatcher dispatcher, Guid id)
            : base(dispatcher, id)
        {
            Executable = "dotnet";
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();
            _dispatcher.DispatchMessage(new ExecutorCompleted(JobResult.CompletedResult(Id, null)));
        }

        protected override void OnBeforeStart()
        {
            var si = _executorProcess.StartInfo;
            Trace.WriteLine("Starting job " + si.FileName + " " + si.Arguments);
            // Reads _jobModel, so Start must assign it before this runs; redirecting both streams
            // is what lets OutputDataReceived and ErrorDataReceived deliver lines to the handlers
            // hooked below.
            si.WorkingDirectory = _jobModel.WorkflowFile.Directory;

            si.RedirectStandardError = true;
            si.RedirectStandardOutput = true;

            _executorProcess.OutputDataReceived += OnOutput;
            _executorProcess.ErrorDataReceived += OnError;
        }
        public override async Task Start()
        {
            // The callback handed over with the request is the no-op ExecutorCallback defined
            // below.
            var msg = new AvailableMsg(Id, new ExecutorCallback());

            var model = await _dispatcher.GetResponse(msg);

            _jobModel = model;

            _executionProperties.CopyFrom(_jobModel);

            // For example, a package id of Demo gives --additionalprobingpath "<packages folder>"
            // Demo.dll, run by the dotnet executable set in the constructor.
            Arguments = $"--additionalprobingpath \"{InstallPackageCommand.DefaultPackagesFolder}\" {_jobModel.WorkflowFile.PackageId}.dll";
            await base.Start();
            // Asynchronous reads can begin only after the process has started and only on streams
            // redirected in OnBeforeStart; Process throws otherwise.
            _executorProcess.BeginErrorReadLine();
            _executorProcess.BeginOutputReadLine();
            LogInformation("Job started " + _jobModel.ProjectName);
        }

        protected override void CloseExecutor(ExecutorExitCode exitCode, string exitMessage)
        {
            LogInformation($"Job stopped with code {exitCode} {exitMessage}");
            base.CloseExecutor(exitCode, exitMessage);
        }

        private void OnError(object sender, DataReceivedEventArgs e)
        {
            LogError(e.Data);
        }

        private void OnOutput(object sender, DataReceivedEventArgs e)
        {
            LogInformation(e.Data);
        }

        private void LogInformation(string message)
        {
            LogText(TraceEventType.Information, message);
        }

        private void LogError(string message)
        {
            LogText(TraceEventType.Error, message);
        }

        private void LogText(TraceEventType type, string log)
        {
            // DataReceived delivers null when a stream closes; null and empty lines are dropped
            // here.
            if (log.IsNullOrEmpty()) return;

            // A failure to compose or write the entry is only traced, so it never escapes the
            // process event handler that called in.
            try
            {
                var json = JsonLogComposer.ComposeJsonLog(new LogMessage { EventType = type, Message = log }, _executionProperties);
                LogJson(json);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        /// <summary>
        /// Acknowledges every control request without acting on it: Cancel and SignalStop complete
        /// at once, and Pause and Resume report true.
        /// </summary>
        class ExecutorCallback : IExecutorContractCallback
        {
            Task IExecutorContractCallback.Cancel()
            {
                return Task.CompletedTask;
            }

            Task<bool> IExecutorContractCallback.Pause()
            {
                return Task.FromResult(true);
            }

            Task<bool> IExecutorContractCallback.Resume()
            {
                return Task.FromResult(true);
            }

            Task IExecutorContractCallback.SignalStop()
            {
                return Task.CompletedTask;
            }
        }
    }
}
