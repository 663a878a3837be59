using System;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.PlatformApimHttpClientFactory;
using Xunit;

namespace Enterprise.Tests.P235
{
    public class PlatformClientViaApimFactoryTests
    {
        private static IPlatformClientViaApimFactory Factory()
        {
            var services = new ServiceCollection();
            services.AddHttpClient("apim", c => c.Timeout = TimeSpan.FromSeconds(7));
            services.AddSingleton<IPlatformClientViaApimFactory, PlatformClientViaApimFactory>();
            return services.BuildServiceProvider().GetRequiredService<IPlatformClientViaApimFactory>();
        }

        [Fact]
        public void CreateClient_gives_the_named_client_with_the_organization_put_into_the_address()
        {
            HttpClient client = Factory().CreateClient("org/1?x", "https://apim.example/{organizationId}/svc/{organizationId}/", "apim");

            Assert.Equal("https://apim.example/org%2F1%3Fx/svc/org%2F1%3Fx/", client.BaseAddress!.AbsoluteUri);
            Assert.Equal(TimeSpan.FromSeconds(7), client.Timeout);
        }

        [Fact]
        public void CreateClient_refuses_an_address_without_a_scheme()
        {
            Assert.Throws<UriFormatException>(() => Factory().CreateClient("org", "apim.example/{organizationId}/svc", "apim"));
        }
    }
}
