using Microsoft.Extensions.Caching.Distributed;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface ICacheOptionProvider
    {
        DistributedCacheEntryOptions GetCacheOptions();
    }
}
