/*
 * Declares an HTTP-based interactive connect flow that looks up the authority service URL, lists
 * tenants and resolves a tenant's Orchestrator URL, exposing its HttpClient, base service URL and
 * extra login parameters.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using UiPath.Oidc;
using UiPath.Service.Api;
using System.Collections.Generic;
using System.Threading;
using System;
using System.Net.Http;

namespace UiPath.Service.UserHost
{
    interface IHttpInteractiveConnectFlow
    {
        Task<string> GetAuthorityServiceUrl(CancellationToken ct = default);
        Task<IReadOnlyCollection<Tenant>> GetTenants(CancellationToken ct = default);
        Task<string> GetOrchestratorUrlForTenant(Tenant tenant, CancellationToken ct = default);
        HttpClient Client { get; }
        Uri ServiceUrl { get; }
        IDictionary<string, string> LoginExtraParameters { get; }
    }
}
