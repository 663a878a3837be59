/*
 * Contract for an asynchronous background job that takes typed arguments and returns a
 * BackgroundJobAction.
 */
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.BackgroundJobs
{
    public interface IAsyncBackgroundJob<in TArgs>
    {
        Task<BackgroundJobAction> ExecuteAsync(TArgs args);
    }
}
