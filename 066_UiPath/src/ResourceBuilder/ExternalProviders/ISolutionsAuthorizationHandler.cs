namespace UiPath.ResourceBuilder.ExternalProviders;

/// <summary>
/// A false result means the user is not authorized. It is not an exception, so callers decide
/// whether to raise AuthorizationException ("0004").
/// </summary>
public interface ISolutionsAuthorizationHandler
{
    /// <summary>
    ///     Determines whether the user is authorized
    /// </summary>
    /// <param name="solutionKey">Provided ResourceBuilder solution Key</param>
    /// <param name="accessToken">Provided access token</param>
    /// <param name="token">Cancellation token</param>
    /// <returns>True if the user is successfully authorized for a given resource builder solution</returns>
    Task<bool> AuthorizeAsync(Guid solutionKey, string accessToken, CancellationToken token);
}
