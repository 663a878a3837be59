using System.Threading;

namespace UiPath.ResourceBuilder.Services;

public static class CancellationTokenProvider
{
    // Use async-local storage to flow the cancellation token
    private static readonly AsyncLocal<CancellationToken?> AsyncLocalCancellationToken = new();

    // Getter to retrieve the cancellation token
    public static CancellationToken Current => AsyncLocalCancellationToken.Value ?? CancellationToken.None;

    // Setter to set the cancellation token
    public static void SetCurrent(CancellationToken? current) => AsyncLocalCancellationToken.Value = current;

    /// <summary>
    /// Lets a method take an optional token and fall back to the ambient one; an explicit
    /// CancellationToken.None also counts as default and is replaced.
    /// </summary>
    public static CancellationToken CurrentIfDefault(this CancellationToken token) => token == default ? Current : token;
}
