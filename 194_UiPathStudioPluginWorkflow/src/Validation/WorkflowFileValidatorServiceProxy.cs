/*
 * Lets callers validate a workflow file through a proxy whose inner service runs on the other side
 * of an app-domain boundary. The proxy asks the inner client for a validation job, waits on it,
 * and turns the caller's CancellationToken into a Cancel call on the job. The client wraps the
 * real file validator in an AppDomainAwaitable that runs the validation on the thread pool with
 * the token the job supplies.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;

namespace UiPath.Studio.Plugin.Workflow.Validation
{
    public class WorkflowFileValidatorServiceProxy : MarshalByRefServiceProxyBase<IWorkflowFileValidatorServiceProxyClient>, IProjectFileValidatorService
    {
        public WorkflowFileValidatorServiceProxy(IAppDomainController appDomainController)
            : base(appDomainController)
        {
        }

        public async Task<ItemValidationResult> Validate(string path, ValidationSettings validationSettings, CancellationToken cancellationToken)
        {
            // A token that is already cancelled stops the call before any job is started in the
            // other domain.
            cancellationToken.ThrowIfCancellationRequested();

            using (var job = InnerService.Validate(path, validationSettings))
            using (var awaitable = job.AsAwaitable())
            {
                // With no cancellable token there is nothing to forward, so no callback is
                // registered.
                if (cancellationToken == CancellationToken.None)
                {
                    return await awaitable;
                }

                // Cancelling the caller's token calls job.Cancel. The registration is disposed
                // before the job, so the callback is removed before the job goes away.
                using (cancellationToken.Register(() => job.Cancel()))
                {
                    return await awaitable;
                }
            }
        }
    }

    internal class WorkflowFileValidatorServiceProxyClient : MarshalByRefServiceBase, IWorkflowFileValidatorServiceProxyClient
    {
        private readonly IWorkflowFileValidatorService _workflowFileValidatorService;

        public WorkflowFileValidatorServiceProxyClient(IWorkflowFileValidatorService workflowFileValidatorService)
        {
            _workflowFileValidatorService = workflowFileValidatorService;
        }

        public AppDomainAwaitable<ItemValidationResult> Validate(string path, ValidationSettings validationSettings)
        {
            // The same token is passed to Task.Run and to ValidateFileAsync, so cancellation can
            // stop the task before it starts or interrupt the validation itself.
            return new AppDomainAwaitable<ItemValidationResult>(cancellationToken => Task.Run(() => _workflowFileValidatorService.ValidateFileAsync(path, validationSettings, cancellationToken), cancellationToken));
        }
    }
}
