/*
 * Turns the event hub publisher background worker on or off to follow the
 * EventHubIntegrationEnabled option, including changes made while the application runs. Initialize
 * reads the current value, adds the worker to the background worker manager if enabled, then
 * subscribes OnChange for later updates. A tuple field records whether integration is enabled and
 * whether the worker has been added, so OnChange adds the worker only if it has not been added yet
 * and otherwise just starts or stops it.
 */
using Abp.Dependency;
using Abp.Threading.BackgroundWorkers;
using Castle.Core.Logging;
using Microsoft.Extensions.Options;

namespace UiPath.Orchestrator.TestAutomation.DataAccess.Ledger;

public class TestAutomationEventHubOptionsMonitor
{
    private readonly IIocManager _iocManager;
    /// <summary>
    /// Enabled mirrors the last option value seen; Registered becomes true once the worker is added
    /// and nothing here sets it back to false.
    /// </summary>
    private (bool Enabled, bool Registered) _eventHubServiceState = (false, false);

    public TestAutomationEventHubOptionsMonitor(IIocManager iocManager)
    {
        _iocManager = iocManager;
    }

    public void Initialize()
    {
        var optionsMonitor = _iocManager.Resolve<IOptionsMonitor<TestAutomationEventHubOptions>>();
        var logger = _iocManager.Resolve<ILogger>();

        _eventHubServiceState.Enabled = optionsMonitor.CurrentValue.EventHubIntegrationEnabled;
        if (_eventHubServiceState.Enabled)
        {
            RegisterEventHubServiceBackgroundWorker();
            _eventHubServiceState.Registered = true;
            logger.Debug("TestAutomationEventHub initialized and started.");
        }
        else
        {
            logger.Debug("TestAutomationEventHub backgroung worker not initialized. Integration disabled.");
        }

        // Subscribing only after the initial state is set means OnChange compares against that
        // state.
        optionsMonitor.OnChange(OnChange);
    }
    private void OnChange(TestAutomationEventHubOptions config)
    {
        var logger = _iocManager.Resolve<ILogger>();

        // Only a change in the flag acts: e.g. true to false stops a registered worker, while
        // false to true starts it if registered or adds it otherwise; updates that leave the flag
        // unchanged do nothing.
        if (_eventHubServiceState.Enabled != config.EventHubIntegrationEnabled)
        {
            _eventHubServiceState.Enabled = config.EventHubIntegrationEnabled;
            if (_eventHubServiceState.Enabled)
            {
                if (_eventHubServiceState.Registered)
                {
                    _iocManager.Resolve<ITestAutomationEventHubPublisherService>().Start();
                    logger.Debug("TestAutomationEventHub started.");
                }
                else
                {
                    RegisterEventHubServiceBackgroundWorker();
                    _eventHubServiceState.Registered = true;
                    logger.Debug("TestAutomationEventHub initialized and started.");
                }
            }
            else
            {
                // When integration is disabled before the worker was ever added, there is nothing
                // to stop, so only Enabled is updated.
                if (_eventHubServiceState.Registered)
                {
                    _iocManager.Resolve<ITestAutomationEventHubPublisherService>().Stop();
                    logger.Debug("TestAutomationEventHub stopped.");
                }
            }
        }
    }

    /// <summary>
    /// Callers set Registered right after this call, so later toggles use Start and Stop instead of
    /// adding the service again.
    /// </summary>
    private void RegisterEventHubServiceBackgroundWorker()
    {
        var backgroundWorkerManager = _iocManager.Resolve<IBackgroundWorkerManager>();
        var ledgerEventHubPublisherService = _iocManager.Resolve<ITestAutomationEventHubPublisherService>();
        backgroundWorkerManager.Add(ledgerEventHubPublisherService);
    }
}
