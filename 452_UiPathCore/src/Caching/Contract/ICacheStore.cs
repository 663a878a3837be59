/*
 * An asynchronous string cache: add a keyed item with optional expiry, and read it back by key.
 */
using System.Threading.Tasks;

namespace UiPath.Core.Caching.Contract
{
    public interface ICacheStore
    {
        Task AddAsync(string key, string item, ICacheExpirySettings CacheExpirySettings = null);
        Task<string> GetAsync(string key);
    }
}
