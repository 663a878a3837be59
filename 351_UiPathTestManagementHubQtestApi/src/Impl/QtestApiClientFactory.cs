/*
 * Hands out the single injected client, reconfiguring it on every CreateClient call, so all
 * callers share one instance holding the latest configuration.
 */
namespace UiPath.TestManagementHub.Qtest.Api.Impl;

public class QtestApiClientFactory : IQtestApiClientFactory
{
    private readonly IQtestApiClient _apiClient;

    public QtestApiClientFactory(IQtestApiClient client) => _apiClient = client;

    public IQtestApiClient CreateClient(QtestConfiguration qtestConfiguration)
    {
        _apiClient.Initialize(qtestConfiguration);
        return _apiClient;
    }
}
