/*
 * Exposes read-only settings that identify a first-party service: its names, base URL and API
 * version.
 */
namespace UiPath.ResourceBuilder.Clients.FirstPartyService
{
    public interface IFirstPartyServiceConfiguration
    {
        string ServiceName { get; }
        string ServiceDisplayName { get; }
        string RCS_ServiceName { get; }
        string ServiceBaseUrl { get; }

        string ApiVersion { get; }
    }
}
