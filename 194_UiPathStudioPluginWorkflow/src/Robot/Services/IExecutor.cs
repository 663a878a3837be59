/*
 * Runs robot jobs: start a job, resume with an error action, cancel it, or cancel a suspended
 * instance by id. Job completion, track records and first-chance exceptions arrive through events,
 * and the executor is IDisposable.
 */
using System;
using System.Threading.Tasks;
using UiPath.Activities.Contracts;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Robot.Models;

namespace UiPath.Studio.Plugin.Workflow.Robot.Services
{
    internal interface IExecutor : IDisposable
    {
        event EventHandler<JobCompletedArgs> JobCompleted;
        event AsyncEventHandler<WorkflowTrackReceivedArgs> TrackReceived;

        event EventHandler<UiPath.Models.ExceptionRecord> OnFirstChanceException;

        Task StartJob(ExecuteJob job);
        Task ResumeJob(ErrorAction errorAction = default);

        Task CancelJob();

        Task CancelSuspended(Guid instanceId);
    }
}
