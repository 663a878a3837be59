/*
 * Adds an organisation id header to outgoing HTTP requests, acting as a delegating handler.
 * SetOrganisationId stores the id in one field that each later SendAsync reads, so the id must be
 * set before requests are sent. Until then, requests pass through unchanged.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;

namespace UiPath.Oidc;

public class OrganisationIdHeaderHandler:DelegatingHandler, IOrganisationIdHeaderHandler
{
     private string? _organisationId;

     /// <summary>
     /// Passes requests on to the settings' handler, or to a new HttpClientHandler when the
     /// settings give none.
     /// </summary>
     public OrganisationIdHeaderHandler(OidcSettings settings): base (settings.HttpMessageHandler ?? new HttpClientHandler())
     {
     }
     public DelegatingHandler GetHandler()
     {
         return this;
     }

     public void SetOrganisationId(string orgId)
     {
         _organisationId = orgId;
     }
     protected override Task<HttpResponseMessage> SendAsync
         (HttpRequestMessage request, CancellationToken cancellationToken)
     {
         if (!_organisationId.IsNullOrEmpty())
         {
             var organisationHeaderKeyName = "X-UiPath-Internal-AccountId";
             request.Headers.Add(organisationHeaderKeyName, _organisationId);
         }
         return base.SendAsync(request, cancellationToken);
     }
}
