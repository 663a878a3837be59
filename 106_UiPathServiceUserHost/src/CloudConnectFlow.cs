/*
 * Cloud variant of the interactive connect flow. A cloud endpoint is recognised by an unauthorized
 * discovery response that carries an authority URL. Tenants are then listed from the discovery
 * document, and a tenant's Orchestrator URL is resolved from its service instances. Path segments
 * of the service URL give tenant hints: the first becomes a login acr_values parameter and the
 * second filters the tenant list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Service.Api;
using UiPath.Service.Core.Properties;
using UiPath.Service.Core.Utils;
using Newtonsoft.Json.Linq;

namespace UiPath.Service.UserHost
{
   internal class CloudConnectFlow : IHttpInteractiveConnectFlow
   {
      private readonly string _authorityUrl;
      private readonly string _tenantName;
      public HttpClient Client { get; }
      public Uri ServiceUrl { get; }

      public IDictionary<string, string> LoginExtraParameters { get; }

      public static async Task<IHttpInteractiveConnectFlow> TryOpenFlow(HttpClient client, Uri serviceUrl,
         CancellationToken ct = default)
      {
         using (var response = await GetDiscovery(client, serviceUrl, ct))
         {
            // Any status other than 401 Unauthorized, or a missing authority URL, yields null
            // instead of a flow.
            if (response.StatusCode != System.Net.HttpStatusCode.Unauthorized)
               return null;

            var authorityUrl = response.GetAuthorityUrl();
            if (authorityUrl == null)
               return null;

            return new CloudConnectFlow(client, serviceUrl, authorityUrl);
         }
      }

      public CloudConnectFlow(HttpClient client, Uri serviceUrl, string authorityUrl)
      {
         Client = client;
         ServiceUrl = serviceUrl;
         _authorityUrl = authorityUrl;

         // Example: the path /org1/tenant1/ trims to org1 and tenant1, giving acr_values
         // tenantName:org1 and tenant name tenant1. With no path segments, LoginExtraParameters
         // stays null.
         var parts = 
            serviceUrl.Segments
            .Select(s => s.Trim('/'))
            .Where(s => s.Length > 0)
            .ToArray();

         if (parts.Length != 0)
         {
            LoginExtraParameters = new Dictionary<string,string>{{"acr_values", "tenantName:" + parts[0]}};
         }
         if (parts.Length > 1)
         {
            _tenantName = parts[1];
         }
      }

      public async Task<string> GetAuthorityServiceUrl(CancellationToken ct = default)
      {
         return _authorityUrl;
      }

      public async Task<IReadOnlyCollection<Tenant>> GetTenants(CancellationToken ct = default)
      {
         using var discoveryResponse = await GetDiscovery(Client, ServiceUrl, ct).MustSucceed();
         var discoveryJson = JObject.Parse(await discoveryResponse.Content.ReadAsStringAsync());
         var tenantsUrl = discoveryJson.GetString("tenantsUrl");

         using var tenantsResponse = await Client.GetAsync(tenantsUrl).MustSucceed();
         var tenantsJson = JArray.Parse(await tenantsResponse.Content.ReadAsStringAsync());

         var tenants =
            tenantsJson.Select(t => new Tenant(t.GetString("name"), t.GetString("tenantUrl")));

         // Matching is case-insensitive. If no tenant matches, the name is traced as an error and
         // the full list is returned.
         if (_tenantName != null)
         {
            var forName = tenants.Where(t => t.Name.Equals(_tenantName,StringComparison.OrdinalIgnoreCase));
            if (forName.Any())
            {
               return forName.ToArray();
            }
            else
            {
               Trace.TraceError("CloudConnectFlow invalid tenant name : " + _tenantName);
            }
         }
         return tenants.ToArray();
      }


      public async Task<string> GetOrchestratorUrlForTenant(Tenant tenant, CancellationToken ct = default)
      {
         // The tenant's Id is the URL fetched here.
         var tenantUrl = tenant.Id;
         using var tenantResponse = await Client.GetAsync(tenantUrl).MustSucceed();
         var tenantJson = JObject.Parse(await tenantResponse.Content.ReadAsStringAsync());
         // Single throws unless exactly one instance has serviceType orchestrator. A status other
         // than enabled raises the disabled-tenant error.
         var orchestratorStatus =
            tenantJson.Get("tenantServiceInstances")
               .Single(s =>
                  s.GetString("serviceType")
                     .Equals("orchestrator", StringComparison.OrdinalIgnoreCase));

         if (!orchestratorStatus.GetString("status")
            .Equals("enabled", StringComparison.OrdinalIgnoreCase))
         {
            throw new InvalidOperationException(string.Format(Resources.InteractiveCloud_DisabledTenant, tenant.Name));
         }

         return orchestratorStatus.GetString("friendlyUrl");
      }

      /// <summary>
      /// Discovery keeps only the scheme and authority of the service URL, so a path such as
      /// /org1/tenant1 does not change the request.
      /// </summary>
      private static Task<HttpResponseMessage> GetDiscovery(HttpClient client, Uri serviceUrl, CancellationToken ct)
      {
         return client.GetAsync(serviceUrl
            .GetLeftPart(UriPartial.Authority)
            .Combine("discovery_"), ct);
      }
   }
}
