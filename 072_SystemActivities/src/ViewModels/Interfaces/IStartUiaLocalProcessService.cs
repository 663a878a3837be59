/*
 * Starts a local process asynchronously and returns a bool.
 */
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces
{
    public interface IStartUiaLocalProcessService
    {
        Task<bool> StartAsync();
    }
}
