namespace UiPath.Web.Client20_10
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
    /// The Media operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class Media : IServiceOperations<WebApiClient>, IMedia
    {
        public Media(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> DeleteFileWithHttpMessagesAsync(System.Guid? key = default(System.Guid?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Delete, "api/Media/DeleteFile")
                .Query("key", key);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<System.IO.Stream>> DownloadFileWithHttpMessagesAsync(System.Guid? key = default(System.Guid?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Media/DownloadFile")
                .Query("key", key);
            return Client.SendAsync<System.IO.Stream>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.Web.Client20_10.Models.MediaFileDto>> UploadFileWithHttpMessagesAsync(System.IO.Stream file, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (file == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "file");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/Media/UploadFile")
                .Form("file", file);
            return Client.SendAsync<UiPath.Web.Client20_10.Models.MediaFileDto>(request, customHeaders, cancellationToken);
        }
    }
}
