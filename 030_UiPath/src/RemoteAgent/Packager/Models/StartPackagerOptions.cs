using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.ProjectPackager.IpcContracts;
using UiPath.ProjectPackager.IpcContracts.Common;
using UiPath.ProjectPackager.IpcContracts.Publish;

namespace UiPath.RemoteAgent.Packager.Models;

/// <summary>
/// What the peer asks the packing process to do in its Start command: the project to pack, which
/// steps to run, and the package and feeds that the pack and publish steps use.
/// </summary>
public class StartPackagerOptions : IExecutionStartOptions
{
    public Guid MasterJobId { get; set; }
    public ProjectStorage ProjectStorage { get; set; }
    public bool ShouldAnalyze { get; set; }
    public bool ShouldPublish { get; set; }
    public string Culture { get; set; }
    public string RobotLogLevel { get; set; }
    public string AppsUrl { get; set; }
    public string ProjectLocation { get; set; }
    public string OutputFolder { get; set; }
    public string Author { get; set; }
    public Version PackageVersion { get; set; }
    public string ReleaseNotes { get; set; }
    public List<IpcFeedModel> NuGetSources { get; set; } = new();
    public IpcPublishFeedModel PublishFeed { get; set; }

    public AnalyzeProjectIpcArgs AsAnalyzeIpcArgs(string rulesConfigPath) =>
        new(ProjectLocation, rulesConfigPath, IpcAnalyzerAction.Validate | IpcAnalyzerAction.Analyze, NuGetSources);

    public PackProjectIpcArgs AsPackProjectIpcArgs() =>
        new(ProjectLocation, OutputFolder, Author, PackageVersion, false, false, NuGetSources, ReleaseNotes);

    public PublishProjectIpcArgs AsPublishIpcArgs(IEnumerable<IpcNugetPackage> packages) =>
        new(packages.ToList(), PublishFeed);
}
