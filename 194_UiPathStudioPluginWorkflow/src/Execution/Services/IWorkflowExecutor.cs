/*
 * Declares the control surface for running a workflow: start from an ExecutionConfig, step into,
 * over or out, break, continue, restart from the top, go to the execution point, or stop. Errors
 * and state changes are reported through two events, and the executor is IDisposable, so its owner
 * disposes it.
 */
using System;
using System.Threading.Tasks;
using UiPath.Activities.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    internal interface IWorkflowExecutor : IDisposable
    {
        event EventHandler<ErrorArgs> ErrorReceived;
        event EventHandler<ExecutionStateChangedEventArgs> ExecutionStateChanged;
        Task GoToExecutionPointAsync();
        void Break();
        Task RestartFromTop();
        Task Continue(ErrorAction errorAction = default);
        Task StartExecutionAsync(ExecutionConfig config);
        Task StepInto();
        Task StepOut();
        Task StepOver();
        /// <summary>
        /// waitForJobToComplete defaults to true, and the bool result arrives through the task.
        /// </summary>
        Task<bool> Stop(bool waitForJobToComplete = true);
    }
}
