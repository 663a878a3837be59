/*
 * Contract for a unit of asynchronous work started through ExecuteAsync.
 */
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Web.Extensions
{
    public interface IStartupTask
    {
        Task ExecuteAsync();
    }
}
