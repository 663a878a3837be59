/*
 * Declares one asynchronous query that yields the current database version as a long.
 */
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.TestManagement.Services
{
    public interface IDbVersionService
    {
        Task<long> GetCurrentDbVersionAsync();
    }
}
