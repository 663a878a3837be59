/*
 * Exposes the workflow fix operations in the shell process by forwarding each call to the project
 * process through the base's RemoteExecute and returning the remote result. Availability mirrors
 * the Autopilot connection state: IsAvailable reads it directly, and its AvailabilityChanged event
 * is re-raised from this endpoint. The subscription is made in the constructor, so changes are
 * forwarded from construction onward.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Events;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Services
{
    internal sealed class WorkflowFixShellEndpoint : TwoWayShellEndpointBase<
                                                        IWorkflowFixShellEndpoint,
                                                        IWorkflowFixProjectEndpoint>,
                                                    IWorkflowFixShellEndpoint,
                                                    IWorkflowFixService,
                                                    IWithObservableAvailability
    {
        private readonly IAutopilotConnectionState _autopilotConnectionState;

        public WorkflowFixShellEndpoint(IAutopilotConnectionState autopilotConnectionState, IProjectProcessController processController)
            : base(processController)
        {
            _autopilotConnectionState = autopilotConnectionState;
            _autopilotConnectionState.AvailabilityChanged += AutopilotConnectionState_AvailabilityChanged;
        }

        public bool IsAvailable => _autopilotConnectionState.IsAvailable;

        public event EventHandler<EventArgs> AvailabilityChanged;

        public async Task<bool> ApplySuggestion(
            WorkflowFixResponseModel fixSuggestion,
            ErrorSource originalErrorSource)
        {
            // The arguments are captured in the lambda and the call runs against the endpoint the
            // base supplies, typed by its IWorkflowFixProjectEndpoint parameter.
            return await RemoteExecute(p => p.ApplySuggestion(fixSuggestion, originalErrorSource));
        }

        public async Task<WorkflowFixResponseModel> GetFixSuggestion(string workflowFilePath, List<string> errors, CancellationToken ct = default)
        {
            // The caller's token is captured in the lambda and passed as an argument of the remote
            // call.
            return await RemoteExecute(p => p.GetFixSuggestion(workflowFilePath, errors, ct));
        }

        private void AutopilotConnectionState_AvailabilityChanged(object sender, EventArgs e)
        {
            // The event is re-raised with this endpoint as the sender and EventArgs.Empty, not
            // with the original sender or arguments.
            AvailabilityChanged.SafeInvoke(this, EventArgs.Empty);
        }
    }
}
