/*
 * Translates debugger data between the remote machine's project folder and the local copy the
 * agent runs from. Setup stores both roots and must run before any conversion, because every path
 * rebase uses them. Outgoing data (exceptions, tracking records, job results, locals) is cloned
 * and its workflow path moved to the remote root. Incoming pause rules and start options are moved
 * to the local root. The Create methods return copies, while ConvertExecutionStartOptionsToLocal
 * edits its argument in place. GetCompilationAssemblies then maps the job's assemblies to local
 * paths for compilation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Executor.Debugger.Api.Models;
using UiPath.Executor.Debugger.Client;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.Executor.Debugger.Client.Utils;
using UiPath.RemoteDebugging.Agent.Models;
using UiPath.Service.Api;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using JobModelSlim = UiPath.Executor.Debugger.Client.Models.JobModelSlim;

namespace UiPath.RemoteDebugging.Agent.Services;

public class JobConverter : IJobConverter, IDebugDataAdapter
{
    private readonly IProjectAssembliesDiscoveryService _projectAssembliesDiscoveryService;

    private string _localProjectFolder;
    private string _remoteProjectFolder;

    public JobConverter(IProjectAssembliesDiscoveryService projectAssembliesDiscoveryService)
    {
        _projectAssembliesDiscoveryService = projectAssembliesDiscoveryService;
    }

    public void Setup(string localProjectFolder, string remoteProjectFolder)
    {
        _localProjectFolder = localProjectFolder;
        _remoteProjectFolder = remoteProjectFolder;
    }

    public ExceptionReceivedArgs CreateRemoteExceptionReceivedArgs(ExceptionReceivedArgs args)
    {
        // When the args, the record or the path is null, no clone is made and the input is
        // returned as is, which may itself be null.
        if (args?.Record?.WorkflowFilePath == null)
        {
            return args;
        }

        // Cloning leaves the caller's object untouched; only the copy gets the remote path.
        var ret = Clone(args);
        ret.Record.WorkflowFilePath = ConvertProjectPathToRemoteMachine(args.Record.WorkflowFilePath);
        return ret;
    }

    public TrackReceivedArgs CreateRemoteTrackReceivedArgs(TrackReceivedArgs args)
    {
        if (args?.Record?.WorkflowFilePath == null)
        {
            return args;
        }

        var ret = Clone(args);
        ret.Record.WorkflowFilePath = ConvertProjectPathToRemoteMachine(args.Record.WorkflowFilePath);
        return ret;
    }

    public RunJobResult CreateRemoteRunJobResult(RunJobResult jobResult)
    {
        if (jobResult?.FaultedDetails?.WorkflowFile == null)
        {
            return jobResult;
        }

        var ret = Clone(jobResult);
        ret.FaultedDetails.WorkflowFile = ConvertProjectPathToRemoteMachine(jobResult.FaultedDetails.WorkflowFile);
        return ret;
    }

    public LocalsArgs CreateRemoteLocalsArgs(LocalsArgs locals)
    {
        if (locals?.PreviousActivity?.WorkflowFilePath == null)
        {
            return locals;
        }

        var ret = Clone(locals);
        ret.PreviousActivity.WorkflowFilePath = ConvertProjectPathToRemoteMachine(locals.PreviousActivity.WorkflowFilePath);
        return ret;
    }

    /// <summary>
    /// Runs in the opposite direction to the CreateRemote methods: a rule that arrives with a
    /// remote path is given the local one.
    /// </summary>
    public PauseRule CreateLocalPauseRule(PauseRule pauseRule)
    {
        if (pauseRule?.WorkflowFilePath == null)
        {
            return pauseRule;
        }

        var ret = Clone(pauseRule);
        ret.WorkflowFilePath = ConvertProjectPathToLocalMachine(pauseRule.WorkflowFilePath);
        return ret;
    }

    /// <summary>
    /// A JSON round trip through Json.NET yields an independent copy; only what Json.NET serializes
    /// for T survives it.
    /// </summary>
    private static T Clone<T>(T args) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(args));

    public void ConvertExecutionStartOptionsToLocal(ExecutionStartOptionsSlim startOptions)
    {
        JobModelSlim job = startOptions.JobModel;
        // This overwrites the remote root with the local folder, so Setup must already have
        // captured the remote root before this runs.
        job.RootProjectDirectory = _localProjectFolder;
        job.WorkflowFilePath = ConvertProjectPathToLocalMachine(job.WorkflowFilePath);

        if (startOptions.PauseRule?.WorkflowFilePath != null)
        {
            startOptions.PauseRule.WorkflowFilePath = ConvertProjectPathToLocalMachine(startOptions.PauseRule.WorkflowFilePath);
        }

        if (startOptions.InstrumentedExecutionContext?.GeneratedWorkflowFilePath != null)
        {
            startOptions.InstrumentedExecutionContext.GeneratedWorkflowFilePath = ConvertProjectPathToLocalMachine(startOptions.InstrumentedExecutionContext.GeneratedWorkflowFilePath);
        }

        if (startOptions.InstrumentedExecutionContext?.OriginalWorkflowFilePath != null)
        {
            startOptions.InstrumentedExecutionContext.OriginalWorkflowFilePath = ConvertProjectPathToLocalMachine(startOptions.InstrumentedExecutionContext.OriginalWorkflowFilePath);
        }

        // GetCompilationAssemblies later scans this converted folder.
        startOptions.CompilationFolderPath = ConvertProjectPathToLocalMachine(startOptions.CompilationFolderPath);
        if (startOptions.JobModel.DebugOptions != null)
        {
            startOptions.JobModel.DebugOptions.GlobalVariablesAssembly = ConvertProjectPathToLocalMachine(startOptions.JobModel.DebugOptions.GlobalVariablesAssembly);
        }
    }

    /// <summary>
    /// Combines the job's install-result assemblies, mapped to local paths and kept first, with
    /// every assembly the discovery service finds in the already localized compilation folder.
    /// Union drops duplicates by CompilationAssembly's equality.
    /// </summary>
    public List<CompilationAssembly> GetCompilationAssemblies(ExecutionStartOptionsSlim startOptions)
    {
        var assemblies = _projectAssembliesDiscoveryService
            .GetAssembliesFullPaths(startOptions.CompilationFolderPath)
            .Select(p => new CompilationAssembly(p, null));

        return startOptions.JobModel.InstallResult.Assemblies.Select(ConvertToCompilationAssembly).Union(assemblies).ToList();
    }

    /// <summary>
    /// Local-to-remote: RebasePath gets the local root and then the remote root; the method below
    /// passes them in reverse order.
    /// </summary>
    private string ConvertProjectPathToRemoteMachine(string path) => CrossPlatformPath.RebasePath(path, _localProjectFolder, _remoteProjectFolder);

    private string ConvertProjectPathToLocalMachine(string path) => CrossPlatformPath.RebasePath(path, _remoteProjectFolder, _localProjectFolder);

    private CompilationAssembly ConvertToCompilationAssembly(string assemblyPath)
    {
        // An absolute path gets a local placeholder; a relative one is resolved under the local
        // project folder by the discovery service.
        if (assemblyPath.IsPathAbsolute())
        {
            return ConvertArbitraryAssembly(assemblyPath);
        }

        var localPath = _projectAssembliesDiscoveryService.GetAssemblyFullPath(_localProjectFolder, assemblyPath);
        return new CompilationAssembly(localPath, null);
    }

    private CompilationAssembly ConvertArbitraryAssembly(string assemblyPath)
    {
        // Each call creates a new GUID subfolder, so two assemblies with the same file name cannot
        // collide; for example, /libs/X.dll becomes <local>/<guid>/X.dll, and the original path is
        // kept as the second argument.
        var localPath = CrossPlatformPath.Combine(_localProjectFolder, Guid.NewGuid().ToString(), CrossPlatformPath.GetFileName(assemblyPath));
        return new CompilationAssembly(localPath, assemblyPath);
    }
}
