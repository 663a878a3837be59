/*
 * Sends JSON callbacks to a caller-supplied URL with an injected HttpClient. Any 2xx status
 * returns quietly. Any other status is logged and then thrown as BadServiceResponseException,
 * carrying the method, URI, status and response body. Transport errors and cancellation from
 * SendAsync reach the caller unchanged.
 */
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.Platform.Partition.Move.MoveServiceClient;

public class MoveServiceClient : IMoveServiceClient
{
    private readonly HttpClient _httpClient;
    private readonly IUiPathLogger<MoveServiceClient> _logger;

    public MoveServiceClient(HttpClient httpClient, IUiPathLogger<MoveServiceClient> logger)
    {
        this._httpClient = httpClient;
        this._logger = logger;
    }

    public async Task CallBackAsync(System.Uri inputCallBackUrl, object content = null, System.Threading.CancellationToken cancellationToken = default)
    {
        // The request is built outside the try so the finally block can always dispose it,
        // whichever branch exits.
        var request = new HttpRequestMessage(HttpMethod.Post, inputCallBackUrl);
        try
        {
            // Newtonsoft serializes a null payload as the JSON literal null, so a request body is
            // always sent.
            var serialisedContent = JsonConvert.SerializeObject(content);
            request.Content = new StringContent(serialisedContent, Encoding.UTF8, "application/json");
            var response = await this._httpClient.SendAsync(request, cancellationToken);
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            // The content parameter is reused to hold the response body. Starting it empty keeps
            // the message well formed (content=) when there is no body; for example, a 404 with
            // body x yields responseCode=NotFound content=x.
            content = string.Empty;
            if (response.Content != null)
            {
                content = await response.Content.ReadAsStringAsync();
            }

            // AsNotPii marks each value for the logger before the same details are repeated in the
            // exception message.
            this._logger.LogError("MoveService request failed method={method} uri={requestUri} responseCode={statusCode} content={content}", response.RequestMessage.Method.AsNotPii(), response.RequestMessage.RequestUri.AsNotPii(), response.StatusCode.AsNotPii(), content.AsNotPii());
            throw new BadServiceResponseException(
                "MoveService request failed " +
                $"method={response.RequestMessage.Method} " +
                $"uri={response.RequestMessage.RequestUri} " +
                $"responseCode={response.StatusCode} " +
                $"content={content}");
        }
        finally
        {
            request.Dispose();
        }
    }
}
