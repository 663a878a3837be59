/*
 * Sends a resource overwrite patch to Orchestrator. The request is serialized to UTF-8 JSON with
 * the injected serializer and POSTed to a relative OData path, which resolves against the
 * HttpClient base address set by the factory. Any non-success response has its body read as text
 * and is raised as HttpRequestException carrying the status code and body. A success returns
 * nothing. Request and response are disposed on every path, including when an exception is thrown.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using UiPath.ResourceBuilder.Clients.OrchestratorClient.Models;
using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Clients.OrchestratorClient;

public class OrchestratorClient(HttpClient httpClient, IJsonSerializer jsonSerializer) : IOrchestratorClient
{
    public async Task PatchResourceOverwritesAsync(PatchResourceOverwritesRequest parameters,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(parameters);

        var urlBuilder_ = new StringBuilder();
        urlBuilder_.Append("odata/Releases/UiPath.Server.Configuration.OData.PatchResourceOverwrites?");
        // Drops the '?' just appended, so the path is sent with no query string.
        urlBuilder_.Length--;

        var request_ = new HttpRequestMessage();

        try
        {
            var content_ =
                new ByteArrayContent(jsonSerializer.SerializeToUtf8Bytes(parameters));
            content_.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
            request_.Content = content_;
            request_.Method = new HttpMethod("POST");
            var url_ = urlBuilder_.ToString();
            request_.RequestUri = new Uri(url_, UriKind.RelativeOrAbsolute);

            // ResponseHeadersRead returns as soon as the headers arrive, so the body is read only
            // on the failure path below.
            var response_ = await httpClient.SendAsync(request_, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
                .ConfigureAwait(false);
            try
            {
                if (response_.StatusCode != HttpStatusCode.NoContent && !response_.IsSuccessStatusCode)
                {
                    var ct_ = await response_.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                    throw new HttpRequestException($"Request failed with status {(int)response_.StatusCode}: {ct_}");
                }
            }
            finally
            {
                response_.Dispose();
            }
        }
        finally
        {
            request_.Dispose();
        }
    }
}
