using Abp.Threading.BackgroundWorkers;

namespace UiPath.Orchestrator.TestAutomation.DataAccess.Ledger;

/// <summary>
/// Whether test automation events go to the event hub.
/// </summary>
public class TestAutomationEventHubOptions
{
    public bool EventHubIntegrationEnabled { get; set; }
}

/// <summary>
/// The background worker that publishes test automation events to the event hub; the host
/// registers it.
/// </summary>
public interface ITestAutomationEventHubPublisherService : IBackgroundWorker
{
}
