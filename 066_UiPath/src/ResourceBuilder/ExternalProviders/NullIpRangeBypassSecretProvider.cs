/*
 * Supplies no bypass secret: each call completes at once with a null result.
 */
namespace UiPath.ResourceBuilder.ExternalProviders;

public sealed class NullIpRangeBypassSecretProvider : IIpRangeBypassSecretProvider
{
    public Task<string?> GetIpRangeBypassSecretAsync(CancellationToken cancellationToken) =>
        Task.FromResult<string?>(null);
}
