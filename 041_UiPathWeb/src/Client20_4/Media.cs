namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using System;
    using Models;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The Media operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class Media : IServiceOperations<WebApiClient>, IMedia
    {
        public Media(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<System.IO.Stream>> DownloadFileWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Media/DownloadFile")
                .Query("key", key);
            return Client.SendAsync<System.IO.Stream>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_10.Models.MediaFileDto>> UploadFileWithHttpMessagesAsync(System.IO.Stream file, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (file == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "file");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/Media/UploadFile")
                .Form("file", file);
            return Client.SendAsync<UiPath.Web.Client20_10.Models.MediaFileDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> DeleteFileWithHttpMessagesAsync(System.Guid key, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Delete, "api/Media/DeleteFile")
                .Query("key", key);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
