// Stand-in for the robot service's client API on .NET Framework, the designer's side of a job run
// (not served here): the job that the designer asks the robot to run or debug (its workflow, project,
// installed packages, settings and debug options), the studio operations that run, stop and forget a
// job, the callbacks that the robot makes on the designer's pipe during a debug run (IDebuggerEvents)
// and the calls that the designer makes on the robot at a break (IDebugger). Written from the
// plug-in's callers (part 037's robot bridge and debugger proxy). The robot service runs the jobs and
// answers at a break; nothing here does. On .NET the robot service's own copies (part 332) are used.
// Also the robot's shared helpers that the designer calls: the robot's pipes, a pipe for the current
// user only, and the unloading of the UI drivers' native libraries (no driver is loaded here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Contracts;
using UiPath.CoreIpc;
using UiPath.NuGet;
using UiPath.Service.Api.Service.Models;
using UiPath.Service.Api.Service.Models.FlowControl;

namespace UiPath.Models
{
    /// <summary>A job that the designer hands to the robot.</summary>
    public class JobModel
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string ProjectName { get; set; }

        public WorkflowFileInfo WorkflowFile { get; set; }

        public string RootProjectDirectory { get; set; }

        /// <summary>The server folder the job runs in; null for none.</summary>
        public long? FolderId { get; set; }

        public string FolderPath { get; set; }

        public IDictionary<string, object> InputArguments { get; set; }

        /// <summary>Null for a run without the debugger.</summary>
        public DebugOptions DebugOptions { get; set; }

        /// <summary>The persisted instance that the job resumes; empty for a new run.</summary>
        public Guid ResumeInstanceId { get; set; }

        /// <summary>What the job changes of the robot's own settings.</summary>
        public JobSettingsOverrides SettingsOverrides { get; } = new JobSettingsOverrides();

        /// <summary>The project's assemblies and packages as they were installed for the run.</summary>
        public InstallPackagesResult? InstallResult { get; set; }

        public bool HighlightElements { get; set; }

        /// <summary>Who asked for the job.</summary>
        public string InitiatedBy { get; set; }

        /// <summary>The session to run in; null keeps the robot's own setting.</summary>
        public TargetSession? TargetSessionOverride { get; set; }

        /// <summary>The pipe that the robot calls back on during the run (the designer's IDebuggerEvents).</summary>
        public string DebugEndpointName { get; set; }
    }

    /// <summary>The robot's settings that a job changes for its run; null keeps the robot's own.</summary>
    public class JobSettingsOverrides
    {
        public LogLevel? LogLevel { get; set; }

        public bool? LoginToConsole { get; set; }

        public int? ResolutionWidth { get; set; }

        public int? ResolutionHeight { get; set; }

        public int? ResolutionDepth { get; set; }
    }

    /// <summary>The workflow file that a job starts from.</summary>
    public class WorkflowFileInfo
    {
        public WorkflowFileInfo(string workflowFile)
        {
            FullPath = workflowFile ?? throw new ArgumentNullException(nameof(workflowFile));
            FileName = Path.GetFileName(workflowFile);
            Directory = Path.GetDirectoryName(workflowFile);
        }

        public string FullPath { get; }

        public string FileName { get; }

        public string Directory { get; }

        public override string ToString() => FullPath;
    }

    /// <summary>How a debug run starts: the flow-control actions that it applies first.</summary>
    public class DebugOptions
    {
        public IFlowControlAction[] FlowControlActions { get; set; }
    }
}

namespace UiPath.Service.Api.Service.Models.FlowControl
{
    /// <summary>An action that a debug run applies before it starts (a value to set, a child to start at).</summary>
    public interface IFlowControlAction
    {
    }
}

namespace UiPath.Service.Api
{
    public partial interface IStudioOperations
    {
        /// <summary>Runs the job and answers when it ends.</summary>
        Task<RunJobResult> RunJob(RunJobArgs args);

        /// <summary>Stops the job that runs with this id.</summary>
        Task StopJob(Guid jobId);

        /// <summary>Forgets a suspended job's persisted instance.</summary>
        Task RemovePersistenceFile(Guid persistenceId);
    }

    /// <summary>A job that a client process (the designer) asks the robot to run.</summary>
    public class RunJobArgs : ClientProcessMessage
    {
        public RunJobArgs()
        {
        }

        public RunJobArgs(UiPath.Models.JobModel jobModel) => JobModel = jobModel;

        public UiPath.Models.JobModel JobModel { get; set; }

        /// <summary>The designer asks for the run.</summary>
        public bool FromStudio { get; set; }

        /// <summary>The password of the user that the job runs as, where it asks for one.</summary>
        public string Password { get; set; }
    }

    /// <summary>The robot's calls to the designer during a debug run, on the job's DebugEndpointName pipe.</summary>
    public interface IDebuggerEvents
    {
        Task OnLog(string logMessage, CancellationToken cancellationToken = default);

        /// <summary>An activity threw; the message's callback is the robot's IDebugger at that point.</summary>
        Task OnException(Message<UiPath.Models.ExceptionRecord> exceptionMessage, CancellationToken cancellationToken = default);

        /// <summary>An activity changed state; the answer tells the robot whether to pause there.</summary>
        Task<bool> OnShouldBreak(Message<UiPath.Models.TrackRecord> trackMessage, CancellationToken cancellationToken = default);
    }

    /// <summary>What the designer asks of the robot while a debug run stands at a break.</summary>
    public interface IDebugger
    {
        Task ResumeDebugging(ErrorAction errorAction);

        Task<Dictionary<string, ObjectDescription>> GetVariables(CancellationToken cancellationToken = default);

        Task<Dictionary<string, ObjectDescription>> GetArguments(CancellationToken cancellationToken = default);

        /// <summary>The properties of the activity that ran before the break.</summary>
        Task<Dictionary<string, ObjectDescription>> GetPreviousProperties(CancellationToken cancellationToken = default);

        /// <summary>The properties of the activity that the break stands at.</summary>
        Task<Dictionary<string, ObjectDescription>> GetCurrentProperties(CancellationToken cancellationToken = default);

        Task<ObjectDescription> EvaluateExpression(string expression, CancellationToken cancellationToken = default);

        /// <summary>Assigns the value of one expression to another and answers the new value.</summary>
        Task<ObjectDescription> SetValue(string toExpression, string fromExpression, CancellationToken cancellationToken = default);
    }

    public static class JobSourceExtensions
    {
        /// <summary>The source of a job that the designer starts under the given profile (e.g. "Studio.Development").</summary>
        public static string ToJobSource(this string profileKey) =>
            string.IsNullOrEmpty(profileKey) ? "Studio" : "Studio." + profileKey;
    }
}

namespace UiPath.Service.Api.Debugger
{
    /// <summary>The activity that a break stands at, as the debugger's locals name its properties.</summary>
    public static class CurrentTrackRecord
    {
        /// <summary>
        /// The name under which a property of the current activity is listed beside those of the
        /// previous one (which keep their plain names).
        /// </summary>
        public static string FormatProperty(string propertyName) => propertyName + " (current)";
    }
}

namespace UiPath.Shared
{
    /// <summary>The pipes that the robot's processes call each other on.</summary>
    public static class Communication
    {
        /// <summary>The pipe of one endpoint that the robot calls (the designer's debug endpoint).</summary>
        public static UiPath.CoreIpc.NamedPipe.NamedPipeSettings RobotPipeSettings(string endpointName) =>
            new UiPath.CoreIpc.NamedPipe.NamedPipeSettings(endpointName);
    }

    /// <summary>The UI-automation drivers' native libraries that a process loaded with a project.</summary>
    public static class DriverUnloader
    {
        /// <summary>
        /// Frees the drivers' native libraries once the project's domain is gone; no UI driver runs here, so
        /// none is loaded and there is nothing to free.
        /// </summary>
        public static void UnloadNativeLibraries()
        {
        }
    }

    public static class IOHelpers
    {
        /// <summary>Lets only the current user's processes open the pipe.</summary>
        public static void AllowCurrentUser(System.IO.Pipes.PipeSecurity security) =>
            UiPath.CoreIpc.NamedPipe.NamedPipeExtensions.AllowCurrentUser(security);
    }
}
