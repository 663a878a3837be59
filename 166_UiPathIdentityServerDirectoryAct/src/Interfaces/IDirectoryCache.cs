namespace UiPath.IdentityServer.Directory.Interfaces;

/// <summary>
/// A keyed cache of directory lookups; a miss gives the type's default (null for lists).
/// </summary>
public interface IDirectoryCache<T>
{
    Task<T> GetAsync(string key, CancellationToken token = default);

    Task SetAsync(string key, T value, TimeSpan expiration, CancellationToken token = default);
}
