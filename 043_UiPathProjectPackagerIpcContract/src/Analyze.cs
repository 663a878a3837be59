/*
 * Records carry a project-analysis request over IPC: the analysis arguments go out, and a success
 * flag plus analyzer messages, each tagged with a trace level, come back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UiPath.ProjectPackager.IpcContracts.Common;

namespace UiPath.ProjectPackager.IpcContracts;

public record AnalyzeProjectIpcArgs(string ProjectLocation, string RulesConfigPath, IpcAnalyzerAction Action, IReadOnlyCollection<IpcFeedModel> NuGetSources);

public record AnalyzeIpcMessage(TraceLevel Level, string Message);

/// <summary>
/// ErrorMessage defaults to null, so a result can be built from Succeeded and AnalyzerMessages
/// alone.
/// </summary>
public record AnalyzeProjectIpcResult(bool Succeeded, List<AnalyzeIpcMessage> AnalyzerMessages, string ErrorMessage = null);
