// Stand-in for the notification service's API client package: only the members that part 015 calls
// (its notification publisher maps a command onto PublicationRequest and publishes it). The client
// posts the request as JSON to the address set under NotificationService:PublishUrl.
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using NotificationService.Api.Client.Client;
using NotificationService.Api.Client.Models;

namespace NotificationService.Api.Client.Models
{
    /// <summary>One notification for a topic, addressed to a user or a user group.</summary>
    public class PublicationRequest
    {
        public string PublisherName { get; set; }
        public string TopicName { get; set; }
        public string Priority { get; set; }
        public string Message { get; set; }
        /// <summary>The message parameters, serialized as a JSON object.</summary>
        public string MessageParam { get; set; }
        public Guid? TargetUser { get; set; }
        public string TargetUserGroup { get; set; }
        public string RedirectionUrl { get; set; }
        public Guid AccountId { get; set; }
        public Guid? TenantId { get; set; }
        /// <summary>Seconds since the Unix epoch, UTC.</summary>
        public long PublishedOn { get; set; }
    }
}

namespace NotificationService.Api.Client.Client
{
    public interface INotificationServiceApiClient
    {
        Task PublishAsync(PublicationRequest request, CancellationToken cancellationToken = default);
    }

    /// <summary>Posts each publication to the service; a failed answer throws.</summary>
    public class NotificationServiceApiClient : INotificationServiceApiClient
    {
        private readonly HttpClient _httpClient;
        private readonly Uri _publishUri;

        public NotificationServiceApiClient(HttpClient httpClient, Uri publishUri)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _publishUri = publishUri;
        }

        public async Task PublishAsync(PublicationRequest request, CancellationToken cancellationToken = default)
        {
            if (_publishUri is null)
            {
                throw new InvalidOperationException("No notification service address is configured (NotificationService:PublishUrl).");
            }

            using var response = await _httpClient.PostAsJsonAsync(_publishUri, request, cancellationToken);
            response.EnsureSuccessStatusCode();
        }
    }
}

namespace NotificationService.Api.Client.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddNotificationServiceClient(this IServiceCollection services, IConfiguration configuration)
        {
            string publishUrl = configuration["NotificationService:PublishUrl"];
            Uri publishUri = string.IsNullOrEmpty(publishUrl) ? null : new Uri(publishUrl);
            return services.AddSingleton<INotificationServiceApiClient>(_ => new NotificationServiceApiClient(new HttpClient(), publishUri));
        }
    }
}
