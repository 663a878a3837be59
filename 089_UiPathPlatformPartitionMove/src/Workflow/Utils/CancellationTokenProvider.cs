/*
 * Holds an ambient cancellation token for each async flow. Current returns CancellationToken.None
 * when no token has been set.
 */
using System.Threading;

namespace UiPath.Platform.Partition.Move.Workflow.Utils;

public static class CancellationTokenProvider
{
    public static AsyncLocal<CancellationToken?> AsyncLocalCancellationToken { get; } = new();

    public static CancellationToken Current => AsyncLocalCancellationToken.Value ?? CancellationToken.None;
}
