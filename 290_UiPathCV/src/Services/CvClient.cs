/*
 * Forwards HTTP requests to one HttpClient shared by every CvClient instance, created on the first
 * send with a JSON Accept header. The static constructor also adds TLS 1.1 and 1.2 to the
 * process-wide allowed protocols with a bitwise OR, so protocols already enabled stay enabled.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.CV.Services
{
    public class CvClient : ICvClient
    {
        private static readonly Lazy<HttpClient> s_client;

        static CvClient()
        {
            s_client = new Lazy<HttpClient>( () => new HttpClient
            {
                DefaultRequestHeaders =
                {
                    Accept = {new MediaTypeWithQualityHeaderValue( "application/json" )}
                }
            } );
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        public Task<HttpResponseMessage> SendAsync( HttpRequestMessage request, CancellationToken cancellationToken )
        {
            return s_client.Value.SendAsync( request, cancellationToken );
        }
    }
}
