/*
 * Fetches service dependency versions from the "serviceVersion" endpoint and keeps the last result
 * in memory for one hour.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services
{
    internal class ServiceDependenciesVersionService : IServiceDependenciesVersionService
    {
        private readonly IHttpClient _httpClient;
        private ServiceDependenciesVersion _dependenciesVersion;
        private DateTime _lastUpdated;

        public ServiceDependenciesVersionService(IHttpClientBuilder clientBuilder)
        {
            _httpClient = clientBuilder.Create(nameof(ServiceDependenciesVersionService));
        }

        public Task<ServiceDependenciesVersion> GetAsync(CancellationToken token)
        {
            if (_dependenciesVersion != null)
            {
                // For example, a result fetched 40 minutes ago is returned without a request,
                // while one fetched 61 minutes ago triggers a new fetch. A null result is never
                // reused.
                if ((DateTime.UtcNow - _lastUpdated).TotalHours < 1)
                {
                    return Task.FromResult(_dependenciesVersion);
                }
            }

            // The fetch runs on the thread pool. The cached value and timestamp change only after
            // the request succeeds, so a failure leaves the previous values in place.
            return Task.Run(async () =>
            {
                var result = await _httpClient.GetAsync<ServiceDependenciesVersion>("serviceVersion", token);
                _dependenciesVersion = result;
                _lastUpdated = DateTime.UtcNow;
                return result;
            }, token);
        }
    }
}
