/*
 * Records carry a packing request over IPC: the arguments go out, and an error code plus the
 * resulting packages come back.
 */
using System;
using System.Collections.Generic;
using UiPath.ProjectPackager.IpcContracts.Common;

namespace UiPath.ProjectPackager.IpcContracts;

/// <summary>
/// ReleaseNotes and UseCompilerV3 are optional trailing parameters, defaulting to null and false.
/// </summary>
[Serializable]
public record PackProjectIpcArgs(string ProjectFolder, string OutputFolder, string Author, Version PackageVersion, bool IncludeOriginalXaml, bool SkipDependencyOptimization, 
    IReadOnlyCollection<IpcFeedModel> NuGetSources, string ReleaseNotes = null, bool UseCompilerV3 = false);


public record PackProjectIpcResult(int ErrorCode, List<IpcNugetPackage> Packages);
