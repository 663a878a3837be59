/*
 * A delegating handler that patches response bodies after the inner handler returns. On any
 * successful response that has content, it parses the JSON object and adds empty Packages and
 * TestCases arrays where those properties are missing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.CommandLine.Core.Clients.Workarounds
{
    public class SkipTestSetRequiredPropertiesHandler : DelegatingHandler
    {
        public SkipTestSetRequiredPropertiesHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);

            if (response != null && response.IsSuccessStatusCode && response.Content != null)
            {
                var responseJson = await response.Content.ReadAsStringAsync(cancellationToken);

                var testSetRequest = JObject.Parse(responseJson);

                // The JObject indexer returns C# null only when a property is absent. A body
                // {"Id":5} gains both arrays, while an explicit JSON null is left as it is.
                testSetRequest["Packages"] ??= new JArray();
                testSetRequest["TestCases"] ??= new JArray();

                response.Content = new StringContent(testSetRequest.ToString(), Encoding.UTF8, "application/json");
            }

            return response;
        }
    }
}
