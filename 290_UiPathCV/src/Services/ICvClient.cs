using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.CV.Services
{
    /// <summary>
    /// Sends the requests of CvClientService to the CV server.
    /// </summary>
    public interface ICvClient
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);
    }
}
