/*
 * Converts debug data between the local executor and the remote side: events, locals and run
 * results are turned into remote form, and pause rules into local form.
 */
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Service.Api;

namespace UiPath.RemoteDebugging.Agent.Services;

public interface IDebugDataAdapter
{
    ExceptionReceivedArgs CreateRemoteExceptionReceivedArgs(ExceptionReceivedArgs args);

    TrackReceivedArgs CreateRemoteTrackReceivedArgs(TrackReceivedArgs args);

    PauseRule CreateLocalPauseRule(PauseRule pauseRule);

    RunJobResult CreateRemoteRunJobResult(RunJobResult jobResult);

    LocalsArgs CreateRemoteLocalsArgs(LocalsArgs locals);
}
