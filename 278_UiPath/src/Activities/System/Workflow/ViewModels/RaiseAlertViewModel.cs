/*
 * Design-time view model for raising an Orchestrator alert, exposing severity and notification
 * text and ordering them between the inherited folder path and the timeout and error-handling
 * properties.
 */
using System.Activities.DesignViewModels;
using System.Threading.Tasks;
using System.Collections.Generic;
using UiPath.Core.Activities;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal class RaiseAlertViewModel : BaseOrchestratorClientActivityViewModel
    {
        public DesignArgument<AlertSeverity> Severity { get; set; }

        public DesignInArgument<string> Notification { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            // Notification precedes Severity in the panel.
            FolderPath.OrderIndex = 1;
            Notification.OrderIndex = 2;
            Severity.OrderIndex = 3;
            TimeoutMS.OrderIndex = 4;
            ContinueOnError.OrderIndex = 5;
        }
    }
}
