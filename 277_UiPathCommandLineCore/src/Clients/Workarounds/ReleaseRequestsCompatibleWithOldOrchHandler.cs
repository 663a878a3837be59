/*
 * A delegating handler that removes the ResourceOverwrites property from the JSON body of POST and
 * PATCH requests to release endpoints before sending them on. Every other request passes through
 * unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.CommandLine.Core.Clients.Workarounds
{
    public class ReleaseRequestsCompatibleWithOldOrchHandler : DelegatingHandler
    {
        public ReleaseRequestsCompatibleWithOldOrchHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // This is a case-sensitive substring test on the whole URI, so
            // ".../odata/Releases(42)" matches as well as the collection path.
            if (request.RequestUri != null && request.RequestUri.ToString().Contains("odata/Releases"))
            {
                if (request.Method == HttpMethod.Post || request.Method == HttpMethod.Patch)
                {
                    var requestJson = await request.Content.ReadAsStringAsync(cancellationToken);

                    var releaseRequest = JObject.Parse(requestJson);
                    releaseRequest.Remove("ResourceOverwrites");

                    // The new body is UTF-8 JSON and replaces the original content along with its
                    // headers.
                    request.Content = new StringContent(releaseRequest.ToString(), Encoding.UTF8, "application/json");
                }
            }

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
