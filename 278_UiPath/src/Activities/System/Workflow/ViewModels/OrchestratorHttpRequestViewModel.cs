/*
 * Design-time view model for an activity that sends an HTTP request to an Orchestrator endpoint.
 * It declares method, endpoint, payload and response outputs and orders them with the inherited
 * folder, timeout and error properties.
 */
using System.Activities.DesignViewModels;
using System.Threading.Tasks;
using System.Collections.Generic;
using UiPath.Core.Activities;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class OrchestratorHttpRequestViewModel : BaseOrchestratorClientActivityViewModel
    {
        public DesignArgument<OrchestratorAPIHttpMethods> Method { get; set; }

        public DesignInArgument<string> RelativeEndpoint { get; set; }

        public DesignInArgument<string> JSONPayload { get; set; }

        public DesignOutArgument<int> StatusCode { get; set; }

        public DesignOutArgument<Dictionary<string, string>> ResponseHeaders { get; set; }

        public DesignOutArgument<string> Result { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            // Inputs are ordered first, from folder through ContinueOnError, and the three outputs
            // follow at 7 to 9, with StatusCode last.
            FolderPath.OrderIndex = 1;
            Method.OrderIndex = 2;
            RelativeEndpoint.OrderIndex = 3;
            JSONPayload.OrderIndex = 4;
            TimeoutMS.OrderIndex = 5;
            ContinueOnError.OrderIndex = 6;
            ResponseHeaders.OrderIndex = 7;
            Result.OrderIndex = 8;
            StatusCode.OrderIndex = 9;
        }
    }
}
