/*
 * Builds an IQtestApiClient bound to a given qTest configuration.
 */
namespace UiPath.TestManagementHub.Qtest.Api
{
    public interface IQtestApiClientFactory
    {
        IQtestApiClient CreateClient(QtestConfiguration qtestConfiguration);
    }
}
