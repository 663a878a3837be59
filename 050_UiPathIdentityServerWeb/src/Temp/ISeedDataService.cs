/*
 * Contract for seeding data, which reports its outcome as a boolean.
 */
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Web.Temp
{
    public interface ISeedDataService
    {
        Task<bool> SeedAllAsync();
    }
}
