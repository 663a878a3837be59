/*
 * Raises a process alert in Orchestrator with a chosen severity and a required, non-empty
 * notification text. RaiseAlertAsync fills the alert with the robot and process names taken from
 * the client and sends it wrapped in a Parameters object.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core.Activities.Orchestrator;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client.Models;
using UiPath.OrchestratorClient.Utilities;

namespace UiPath.Core.Activities
{
    public class RaiseAlert : BaseOrchestratorClientActivity
    {
        [Category("Input")]
        public AlertSeverity Severity { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Notification { get; set; }

        protected override async Task ExecuteAsync(OrchestratorActivitiesClient orchestratorClient,
            AsyncCodeActivityContext context, CancellationToken ct)
        {
            var severity = Severity;
            // An unset or empty notification stops the activity with ArgumentValueNotSetException
            // before any request is made.
            var notification = Notification.GetIfNotNullOrEmpty(context) ?? throw new ArgumentValueNotSetException(nameof(Notification));
            await RaiseAlertAsync(orchestratorClient, severity, notification, ct);
        }

        internal async Task RaiseAlertAsync(OrchestratorActivitiesClient orchestratorClient, AlertSeverity severity,
            string notification, CancellationToken ct)
        {
            // Robot and process name come from the client, not from activity arguments; the last
            // field is left null.
            var processAlertDto =
                new ProcessAlertDto(notification, severity, orchestratorClient.RobotName,
                    orchestratorClient.ProcessName, null);

            await orchestratorClient.Alerts.RaiseProcessAlertWithHttpMessagesAsync(new Parameters(processAlertDto), null, ct);
        }
    }
}
