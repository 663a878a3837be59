/*
 * Placeholder operations used before Studio is ready. Each call traces an error naming the calling
 * method, for example Close, and returns a completed null result.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UiPath.Studio.Contracts.Desktop.LegacyStudio;

namespace UiPath.Studio.Shell.Ipc;

internal sealed class LegacyStudioOperationsNotReady : ILegacyStudioOperations
{
    public Task<bool?> OpenProjectInLegacyStudio(string projectPath)
    {
        return LogError();
    }

    public Task<bool?> Close(bool force)
    {
        return LogError();
    }

    static Task<bool?> LogError([CallerMemberName] string caller = "")
    {
        Trace.TraceError("Studio is not yet ready to execute " + caller);
        return Task.FromResult<bool?>(null);
    }
}
