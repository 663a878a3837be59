/*
 * Contract for an HTTP handler that sends a settable organisation id.
 */
using System.Net.Http;
namespace UiPath.Oidc;

public interface IOrganisationIdHeaderHandler
{
    DelegatingHandler GetHandler();
    void SetOrganisationId(string orgId);
}
