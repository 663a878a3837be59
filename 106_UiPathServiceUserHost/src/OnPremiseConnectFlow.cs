/*
 * On-premises variant of the connect flow: a single Default tenant, no extra login parameters, and
 * the service URL itself as that tenant's Orchestrator URL.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Service.Api;
using UiPath.Service.Core.Properties;
using UiPath.Service.Core.Utils;

namespace UiPath.Service.UserHost
{
   internal class OnPremiseConnectFlow : IHttpInteractiveConnectFlow
   {
      public HttpClient Client { get; }

      public Uri ServiceUrl { get; }

      public IDictionary<string, string> LoginExtraParameters => null;

      public OnPremiseConnectFlow(HttpClient client, Uri serviceUrl)
      {
         Client = client;
         ServiceUrl = serviceUrl;
      }

      public async Task<string> GetAuthorityServiceUrl(CancellationToken ct = default)
      {
         // The authority URL is read from the 401 response to odata/Settings under the service
         // URL. Any other status is rejected with ArgumentException, whose inner exception carries
         // the request URI, status and reason.
         using (var response = await Client.GetAsync(ServiceUrl.AbsoluteUri.Combine("odata/Settings")))
         {
            if (response.StatusCode != System.Net.HttpStatusCode.Unauthorized)
               throw new ArgumentException(
                   Resources.InvalidServiceUrl, new Exception($"{response.RequestMessage.RequestUri}, status {response.StatusCode}, reason {response.ReasonPhrase}"));

            return response.GetAuthorityUrl();
         }
      }

      public async Task<IReadOnlyCollection<Tenant>> GetTenants(CancellationToken ct = default)
      {
         return new[] {new Tenant("Default", null)};
      }

      public async Task<string> GetOrchestratorUrlForTenant(Tenant tenant, CancellationToken ct = default)
      {
         return ServiceUrl.AbsoluteUri;
      }
   }
}
