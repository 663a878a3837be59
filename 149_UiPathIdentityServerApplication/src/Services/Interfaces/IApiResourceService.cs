using System.Collections.Generic;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IApiResourceService
    {
        Task<ApiResource> CreateAsync(ApiResource apiResource);

        Task<IEnumerable<ApiResource>> GetAllAsync();

        Task<ApiResource> GetAsync(string apiResourceName);

        Task<bool> DeleteAsync(string apiResourceName);

        Task<ApiResource> UpdateAsync(string apiResourceName, ApiResource apiResource);
    }
}
