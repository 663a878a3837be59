/*
 * Controls system background jobs: it sets them up from descriptors, clears them, and pauses,
 * resumes or runs one by its id; it is also an IExplicitBackgroundWorker.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.BackgroundWorkers;

namespace UiPath.Orchestrator.Core.Interfaces
{
    public interface ISystemJobsManager : IExplicitBackgroundWorker
    {
        Task SetupSystemJobsAsync(ISystemJobDescriptor[] jobs);

        Task ClearSystemJobsAsync();

        Task PauseSystemJobAsync(string systemJobId);

        Task ResumeSystemJobAsync(string systemJobId);

        Task RunSystemJobAsync(string systemJobId);
    }
}
