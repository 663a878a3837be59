namespace UiPath.ResourceBuilder.Clients.ResourceCatalog;

/// <summary>
/// Factory for creating and managing ResourceCatalogClient instances.
/// In standalone mode, creates a single instance.
/// In infrastructure mode, manages per-context client instances.
/// </summary>
public interface IResourceCatalogClientFactory
{
    /// <summary>
    /// Gets a ResourceCatalogClient instance based on the execution context.
    /// In infrastructure mode, returns the client for the current agent execution context.
    /// In standalone mode, returns the single configured client.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>ResourceCatalogClient instance</returns>
    Task<IResourceCatalogClient> GetClientAsync(
        CancellationToken cancellationToken = default);
}
