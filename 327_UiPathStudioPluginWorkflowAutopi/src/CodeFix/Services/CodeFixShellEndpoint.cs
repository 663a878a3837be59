/*
 * Exposes code-fix operations on the shell side and forwards each one through RemoteExecute from
 * the two-way endpoint base, passing the method's name and a lambda that calls the same operation
 * on the project endpoint. Availability is not stored here: it is read from the Autopilot
 * connection state, whose AvailabilityChanged event is re-raised as this endpoint's own event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Events;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Services
{
    internal sealed class CodeFixShellEndpoint
        : TwoWayShellEndpointBase<ICodeFixShellEndpoint, ICodeFixProjectEndpoint>, 
            ICodeFixShellEndpoint
    {
        private readonly IAutopilotConnectionState _autopilotConnectionState;

        public CodeFixShellEndpoint(
            IProjectProcessController processController,
            IAutopilotConnectionState autopilotConnectionState) 
            : base(processController)
        {
            _autopilotConnectionState = autopilotConnectionState;
            // Subscribing in the constructor means availability changes are relayed from the
            // moment the endpoint exists.
            _autopilotConnectionState.AvailabilityChanged += AutopilotConnectionState_AvailabilityChanged;
        }

        public bool IsAvailable => _autopilotConnectionState.IsAvailable;

        public event EventHandler<EventArgs> AvailabilityChanged;

        public async Task<bool> ApplySuggestion(
            CodeFixResponseModel fixSuggestion,
            CodeFixSuggestionData suggestionData,
            bool openDocument = false)
        {
            // The lambda captures all three arguments and is run against the project endpoint by
            // RemoteExecute; openDocument stays false unless the caller passes true.
            return await RemoteExecute(
                p => p.ApplySuggestion(fixSuggestion, suggestionData, openDocument),
                nameof(ApplySuggestion));
        }

        public async Task<CodeFixResponseModel> GetFixSuggestionForContent(
            string fileContent,
            CodeFixSuggestionData suggestionData,
            List<CodeErrorModel> errors,
            CancellationToken ct = default)
        {
            // Works like GetFixSuggestion but sends explicit file content, and the cancellation
            // token is handed to the remote call inside the lambda.
            return await RemoteExecute(
                p => p.GetFixSuggestionForContent(
                    fileContent,
                    suggestionData,
                    errors,
                    ct),
                nameof(GetFixSuggestionForContent));
        }

        public async Task<CodeFixResponseModel> GetFixSuggestion(
            CodeFixSuggestionData suggestionData,
            List<CodeErrorModel> errors,
            CancellationToken ct = default)
        {
            return await RemoteExecute(
                p => p.GetFixSuggestion(
                    suggestionData,
                    errors,
                    ct),
                nameof(GetFixSuggestion));
        }

        private void AutopilotConnectionState_AvailabilityChanged(object sender, EventArgs e)
        {
            // The event is raised with this endpoint as sender and empty args, so the connection
            // state's original sender and arguments are not passed on.
            AvailabilityChanged.SafeInvoke(this, EventArgs.Empty);
        }
    }
}
