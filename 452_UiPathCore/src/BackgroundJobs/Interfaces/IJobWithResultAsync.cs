using System.Threading.Tasks;

namespace UiPath.Core.BackgroundJobs.Interfaces
{
    /// <summary>
    ///     Main interface for background jobs that can return results.
    /// </summary>
    /// <typeparam name="TArgs">Type of the job arguments</typeparam>
    /// <typeparam name="TResult">Type of the job output</typeparam>
    internal interface IJobWithResultAsync<TArgs, TResult>
    {
        /// <summary>
        ///     This method is called when the background job is being executed.
        /// </summary>
        /// <param name="args">Job arguments</param>
        Task<TResult> ExecuteAsync(TArgs args);
    }
}
