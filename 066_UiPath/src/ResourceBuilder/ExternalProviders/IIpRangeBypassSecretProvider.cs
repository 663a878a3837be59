namespace UiPath.ResourceBuilder.ExternalProviders;

/// <summary>
/// A null result means no bypass secret is configured. Callers must then leave out the
/// ApimHeaders.IpRangeBypass header.
/// </summary>
public interface IIpRangeBypassSecretProvider
{
    /// <summary>
    /// Gets the ip range bypass secret for the solution if it is configured, otherwise returns null.
    /// </summary>
    Task<string> GetIpRangeBypassSecretAsync(CancellationToken cancellationToken);
}
