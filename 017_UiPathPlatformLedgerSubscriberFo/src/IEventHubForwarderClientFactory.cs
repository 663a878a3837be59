using Azure.Core;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;

/// <summary>
/// Factory for get eventhub client
/// </summary>
public interface IEventHubForwarderClientFactory
{
    /// <summary>
    /// Gets the eventHub client by name.
    /// </summary>
    /// <param name="clientName">Client name.</param>
    /// <returns>The instance of <see cref="IEventHubForwarderClient"/>.</returns>
    IEventHubForwarderClient? Create(string clientName);
}
