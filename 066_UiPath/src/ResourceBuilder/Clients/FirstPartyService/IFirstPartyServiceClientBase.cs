using System.Net.Http;

namespace UiPath.ResourceBuilder.Clients.FirstPartyService;

/// <summary>
/// The base interface for the first party services.
/// </summary>
public interface IFirstPartyServiceClientBase
{
    /// <summary>
    /// Gets the name of the service.
    /// </summary>
    string ServiceName { get; }

    /// <summary>
    /// Gets the api version.
    /// </summary>
    string ApiVersion { get; }
}
