namespace UiPath.ResourceBuilder.ExternalProviders;

/// <summary>
/// The two overloads of each method differ in their root. The context overloads resolve the
/// solution root, and the string overloads take an explicit path.
/// </summary>
public interface IFileStorageProviderFactory
{
    /// <summary>
    ///     Produces a storage provider at the root of the solution
    /// </summary>
    Task<IFileStorageProvider> GetProviderAsync(ISolutionContext context, CancellationToken cancellationToken = default);

    /// <summary>
    ///     Produces a storage provider at a given path
    /// </summary>
    Task<IFileStorageProvider> GetProviderAsync(string path, CancellationToken cancellationToken = default);

    /// <summary>
    ///     Produces a user profile storage provider at the root of the user profile solution for the current user
    /// </summary>
    Task<IFileStorageProvider> GetCurrentUserProfileProviderAsync(ISolutionContext context,
        CancellationToken cancellationToken = default);

    /// <summary>
    ///     Produces a user profile storage provider at the root of the user profile solution for a given user
    /// </summary>
    Task<IFileStorageProvider> GetUserProfileProviderAsync(ISolutionContext context, string userId,
        CancellationToken cancellationToken = default);

    /// <summary>
    ///     Produces a user profile storage provider at a given path for the current user
    /// </summary>
    Task<IFileStorageProvider> GetCurrentUserProfileProviderAsync(string path,
        CancellationToken cancellationToken = default);
}
