using System;
using System.Collections.Generic;
using UiPath.Models;
using UiPath.NuGet;
using UiPath.Service.Api;

namespace UiPath.Executor.Debugger.Client.Models
{
    /// <summary>Where a log line comes from: the robot's executor or the debugging agent.</summary>
    public enum LogSourceType
    {
        Executor,
        Agent,
    }

    public class LogReceivedArgs
    {
        public LogReceivedArgs(LogLevel level, string message)
        {
            Level = level;
            Message = message;
        }

        public LogLevel Level { get; set; }
        public string Message { get; set; }
        public LogSourceType LogSourceType { get; set; }

        /// <summary>Writes the line to the agent's trace.</summary>
        public void TraceMessage() => System.Diagnostics.Trace.WriteLine($"{Level}: {Message}");
    }

    /// <summary>An activity of a workflow file, as the executor reports it.</summary>
    public class ActivityRecord
    {
        public string ActivityId { get; set; }
        public string DisplayName { get; set; }
        public string State { get; set; }
        public string WorkflowFilePath { get; set; }
    }

    public class TrackReceivedArgs
    {
        public ActivityRecord Record { get; set; }
    }

    /// <summary>The track notification as protocol 1.0.1 clients read it: the record alone.</summary>
    public class TrackReceivedArgsV1
    {
        public TrackReceivedArgsV1()
        {
        }

        public TrackReceivedArgsV1(TrackReceivedArgs args) => Record = args?.Record;

        public ActivityRecord Record { get; set; }
    }

    /// <summary>The activity that faulted, with the exception's text.</summary>
    public class ExceptionRecord : ActivityRecord
    {
        public string Exception { get; set; }
    }

    public class ExceptionReceivedArgs
    {
        public ExceptionRecord Record { get; set; }
        public string Exception { get; set; }
    }

    public enum LocalValueType
    {
        Variable,
        Property,
        Argument,
    }

    /// <summary>The values in scope, by kind: name to value text.</summary>
    public class LocalsDictionary : Dictionary<LocalValueType, Dictionary<string, string>>
    {
    }

    public class LocalsArgs
    {
        public ActivityRecord PreviousActivity { get; set; }
        public LocalsDictionary Locals { get; set; }
    }

    /// <summary>Pauses the run at the given activity of a workflow file.</summary>
    public class PauseRule
    {
        public string WorkflowFilePath { get; set; }
        public string ActivityId { get; set; }
        /// <summary>The activity's reference id in its workflow file (the designer's IdRef).</summary>
        public string ActivityIdRef { get; set; }
    }

    public class ExecutionStartedArgs
    {
        public int ProcessId { get; set; }
    }

    public class WorkflowEventArgs
    {
        public string Name { get; set; }
        public string Data { get; set; }
    }

    public class ExpressionResult
    {
        public bool Success { get; set; }
        public string Value { get; set; }
        public string Error { get; set; }
    }

    /// <summary>A notification of the executor, numbered in the order it was raised.</summary>
    public class ExecutorNotification<T>
    {
        public int Index { get; set; }
        public T Argument { get; set; }
    }

    public static class ExecutorNotificationFactory
    {
        /// <summary>A completion that did not come from the executor: the job ends faulted with the exception.</summary>
        public static ExecutorNotification<RunJobResult> CreateForcedExecutionCompletedNotification(Exception exception) =>
            new ExecutorNotification<RunJobResult>
            {
                Index = -1,
                Argument = new RunJobResult { Status = "Faulted", Exception = exception?.Message },
            };
    }

    public class ProjectStorage
    {
        public string ProjectId { get; set; }
        public string BuildVersion { get; set; }
    }

    public class InstrumentedExecutionContext
    {
        public string GeneratedWorkflowFilePath { get; set; }
        public string OriginalWorkflowFilePath { get; set; }
    }

    public class JobDebugOptions
    {
        public string GlobalVariablesAssembly { get; set; }
    }

    public class ProfilingCollectionOptions
    {
        public bool CollectProfilingData { get; set; }
    }

    public class ProfilingOutputOptions
    {
        public string ProfilingOutputPath { get; set; }
    }

    public class ProfilingOptions
    {
        public ProfilingCollectionOptions ProfilingCollectionOptions { get; set; }
        public ProfilingOutputOptions ProfilingOutputOptions { get; set; }
    }

    /// <summary>The job that the executor runs, as the debugging client hands it over.</summary>
    public class JobModelSlim
    {
        public string ProjectName { get; set; }
        public string RootProjectDirectory { get; set; }
        public string WorkflowFilePath { get; set; }
        public long FolderId { get; set; }
        public bool ResumeSuspended { get; set; }
        public JobDebugOptions DebugOptions { get; set; }
        public ProfilingOptions ProfilingOptions { get; set; }
        public InstallPackagesResult InstallResult { get; set; }
    }

    public class ExecutionStartOptionsSlim : IExecutionStartOptions
    {
        public Guid MasterJobId { get; set; }
        public JobModelSlim JobModel { get; set; }
        public PauseRule PauseRule { get; set; }
        public InstrumentedExecutionContext InstrumentedExecutionContext { get; set; }
        public string CompilationFolderPath { get; set; }
        public ProjectStorage ProjectStorage { get; set; }
    }

    /// <summary>The start call of a client: the options and, as an IPC message, the client's callback.</summary>
    public class ExecutionStartOptions : Message
    {
        public Guid MasterJobId { get; set; }
        public JobModelSlim JobModel { get; set; }
        public PauseRule PauseRule { get; set; }
        public InstrumentedExecutionContext InstrumentedExecutionContext { get; set; }
        public string CompilationFolderPath { get; set; }
        public ProjectStorage ProjectStorage { get; set; }

        /// <summary>The full options with the values of the slim ones (no client callback yet).</summary>
        public static ExecutionStartOptions FromSlim(ExecutionStartOptionsSlim slim) => new ExecutionStartOptions
        {
            MasterJobId = slim.MasterJobId,
            JobModel = slim.JobModel,
            PauseRule = slim.PauseRule,
            InstrumentedExecutionContext = slim.InstrumentedExecutionContext,
            CompilationFolderPath = slim.CompilationFolderPath,
            ProjectStorage = slim.ProjectStorage,
        };

        public ExecutionStartOptionsSlim ToSlim() => new ExecutionStartOptionsSlim
        {
            MasterJobId = MasterJobId,
            JobModel = JobModel,
            PauseRule = PauseRule,
            InstrumentedExecutionContext = InstrumentedExecutionContext,
            CompilationFolderPath = CompilationFolderPath,
            ProjectStorage = ProjectStorage,
        };
    }
}
