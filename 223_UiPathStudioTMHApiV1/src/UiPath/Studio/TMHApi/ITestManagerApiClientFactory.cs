namespace UiPath.Studio.TMHApi
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Gives the API client of the test manager at a base address, signed in.
    /// </summary>
    public interface ITestManagerApiClientFactory
    {
        Task<ITestManagerApiClient> CreateOrResolve(string baseUrl, CancellationToken cancellationToken = default);
    }
}
