/*
 * Contract for a job that runs asynchronously with an argument of type T.
 */
using System.Threading.Tasks;

namespace UiPath.Core.BackgroundJobs.Interfaces
{
    interface IJobAsync<T>
    {
        Task ExecuteAsync(T args);
    }
}
