using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface ICustomDistributedCache
    {
        Task<T> GetAsync<T>(string key, Func<Task<T>> factory, CancellationToken token = default)
            where T : class;

        Task RemoveAsync(string key, CancellationToken token = default);

        Task SetPermanentAsync<T>(string key, T entity, CancellationToken token = default);
    }
}
