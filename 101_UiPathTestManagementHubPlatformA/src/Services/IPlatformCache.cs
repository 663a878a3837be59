/*
 * Gets values by key, given a fetch delegate for each value, and gets service tokens, whose fetch
 * delegate returns the token together with its expiry time.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.Services
{
    using System;
    using System.Threading.Tasks;

    public interface IPlatformCache
    {
        ValueTask<TValue> GetValueAsync<TValue>(string key, Func<Task<TValue>> fetch, int cacheExpiryInHours = 0);

        ValueTask<string> GetTokenForServiceAsync(string serviceName, Func<Task<(string token, DateTime expires)>> fetchTokenInfo);
    }
}
