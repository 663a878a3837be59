using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Audit.API.Services;
using UiPath.Platform.Audit.API.Services.Interfaces;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Service.ExceptionHandling;
using Xunit;

namespace Enterprise.Tests.P450
{
    public class OrganizationServiceTests
    {
        /// <summary>
        /// Answers every request of the organization service's named client and keeps the address asked for.
        /// </summary>
        private sealed class OrganizationServer : HttpMessageHandler
        {
            public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;
            public Uri Asked { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Asked = request.RequestUri;
                var id = request.RequestUri.Segments[^1];
                return Task.FromResult(new HttpResponseMessage(Status) { RequestMessage = request, Content = new StringContent($"{{\"id\":\"{id}\",\"name\":\"Contoso\"}}") });
            }
        }

        /// <summary>
        /// The registrations a host gives the service: the named client with its base address, the logger.
        /// </summary>
        public static IServiceCollection AddOrganizationService(IServiceCollection services, HttpMessageHandler server)
        {
            services.AddLogging();
            services.AddSingleton(typeof(IUiPathLogger<>), typeof(UiPathLogger<>));
            services.AddHttpClient(OrganizationService.OmsClientName, c => c.BaseAddress = new Uri("http://oms.local/"))
                .ConfigurePrimaryHttpMessageHandler(() => server);
            return services.AddScoped<IOrganizationService, OrganizationService>();
        }

        private static (IOrganizationService Service, OrganizationServer Server) Create()
        {
            var server = new OrganizationServer();
            var provider = AddOrganizationService(new ServiceCollection(), server).BuildServiceProvider();
            return (provider.GetRequiredService<IOrganizationService>(), server);
        }

        [Fact]
        public async Task The_organization_is_read_from_the_organization_service_by_its_id()
        {
            var (service, server) = Create();
            var id = Guid.NewGuid();

            var organization = await service.GetOrganizationAsync(id);

            Assert.Equal(id, organization.Id);
            Assert.Equal($"http://oms.local/api/organization/{id}", server.Asked.ToString());
        }

        [Fact]
        public async Task An_empty_id_is_refused_before_any_call_and_a_failed_answer_throws_a_bad_service_response()
        {
            var (service, server) = Create();

            await Assert.ThrowsAsync<ArgumentNullException>(() => service.GetOrganizationAsync(Guid.Empty));
            Assert.Null(server.Asked);

            server.Status = HttpStatusCode.NotFound;
            var id = Guid.NewGuid();
            var error = await Assert.ThrowsAsync<BadServiceResponseException>(() => service.GetOrganizationAsync(id));
            Assert.Equal($"Call to OMS API Service failed for method=GET on url=http://oms.local/api/organization/{id}", error.Message);
        }
    }
}
