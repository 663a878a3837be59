using System;
using System.IO;
using System.Net;
using System.Net.Http;
using UiPath.TorvaVio.Utils;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using Newtonsoft.Json;
using Resources = UiPath.DocumentUnderstanding.Persistence.Properties.UiPath_DocumentUnderstanding_Persistence;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// Signed link for one blob, made of a URI, an HTTP verb and the headers that must go with the
    /// request. Each instance serves only the verb it was issued for, PUT to upload or GET to
    /// download.
    /// </summary>
    public class BlobFileAccessDto : IBlobFileAccess
    {
        /// <summary>
        /// Initializes a new instance of the BlobFileAccessDto class.
        /// </summary>
        public BlobFileAccessDto() { }
        
        /// <summary>
        /// Initializes a new instance of the BlobFileAccessDto class.
        /// </summary>
        public BlobFileAccessDto(string uri = default(string), string verb = default(string), ResponseDictionaryDto headers = default(ResponseDictionaryDto))
        {
            Uri = uri;
            Verb = verb;
            Headers = headers;
        }
        
        [JsonProperty(PropertyName = "Uri")]
        public string Uri { get; set; }
        
        [JsonProperty(PropertyName = "Verb")]
        public string Verb { get; set; }
        
        [JsonProperty(PropertyName = "Headers")]
        public ResponseDictionaryDto Headers { get; set; }

        /// <summary>
        /// Create an HttpWebRequest object from the uri and headers
        /// </summary>
        /// <returns></returns>
        public HttpWebRequest ToWebRequest()
        {
            var request = WebRequest.CreateHttp(Uri);
            request.Method = Verb;
            // Keys and Values are parallel lists, where Keys[i] pairs with Values[i], so Values
            // must hold at least as many entries as Keys. Without headers the plain request is
            // returned.
            if (Headers?.Keys == null) return request;
            for (var i = 0; i < Headers.Keys.Count; i++)
                request.Headers.Add(Headers.Keys[i], Headers.Values[i]);

            return request;
        }

        /// <summary>
        /// Upload contentStream to blob/bucket access object
        /// </summary>
        /// <param name="bucketId"></param>
        /// <param name="blobPath"></param>
        /// <param name="contentStream"></param>
        /// <returns></returns>
        public async Task Upload(long bucketId, string blobPath, Stream contentStream)
        {
            // A PUT link is required. A GET link fails here before any network call.
            if (Verb != HttpMethod.Put.Method)
                throw new InvalidOperationException(string.Format(Resources.WrongAccessTypeError,
                    Resources.Upload));

            var req = ToWebRequest();
            // The content type comes from blobPath's file name, not from the stream contents.
            req.ContentType = ContentTypeUtilities.GetContentTypeFromFileName(blobPath);
            // The request stream must be closed before GetResponseAsync so the body is complete
            // when the response is requested.
            using (var requestStream = await req.GetRequestStreamAsync())
                await contentStream.CopyToAsync(requestStream);

            // The copy starts at the stream's current position. Afterwards the caller's stream is
            // rewound to the start, so it must be seekable or Seek throws NotSupportedException.
            contentStream.Seek(0, SeekOrigin.Begin);
            using var response = await GetResponseIncludingErrorsAsync(req);
            HandlePossibleResponseError(response, bucketId, blobPath);
        }

        /// <summary>
        /// Upload string s to blob/bucket access object
        /// </summary>
        /// <param name="bucketId"></param>
        /// <param name="blobPath"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public async Task Upload(long bucketId, string blobPath, string s)
        {
            if (Verb != HttpMethod.Put.Method)
                throw new InvalidOperationException(string.Format(Resources.WrongAccessTypeError,
                    Resources.Upload));

            var req = ToWebRequest();
            req.ContentType = ContentTypeUtilities.GetContentTypeFromFileName(blobPath);
            Stream requestStream = null;
            try
            {
                requestStream = await req.GetRequestStreamAsync();
                // StreamWriter writes UTF-8 without a byte order mark. Disposing it also closes
                // requestStream, and the second Dispose in finally has no further effect.
                using (var sw = new StreamWriter(requestStream)) {
                    await sw.WriteAsync(s);
                    await sw.FlushAsync();
                }
            }
            finally
            {
                requestStream?.Dispose();
            }

            using var response = await GetResponseIncludingErrorsAsync(req);
            HandlePossibleResponseError(response, bucketId, blobPath);
        }

        /// <summary>
        /// Upload object obj in to blob/bucket access object
        /// </summary>
        /// <param name="bucketId"></param>
        /// <param name="blobPath"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public async Task Upload(long bucketId, string blobPath, object obj)
        {
            if (Verb != HttpMethod.Put.Method)
                throw new InvalidOperationException(string.Format(Resources.WrongAccessTypeError,
                    Resources.Upload));

            var req = ToWebRequest();
            req.ContentType = ContentTypeUtilities.GetContentTypeFromFileName(blobPath);

            Stream requestStream = null;
            try
            {
                // requestStream is disposed in finally even if serialization throws partway
                // through.
                requestStream = await req.GetRequestStreamAsync();
                SerializationUtils.Serialize(requestStream, obj);
            }
            finally
            {
                requestStream?.Dispose();
            }

            using var response = await GetResponseIncludingErrorsAsync(req);
            HandlePossibleResponseError(response, bucketId, blobPath);
        }

        /// <summary>
        /// Download content for this blob/bucket access object
        /// </summary>
        /// <param name="bucketId"></param>
        /// <param name="blobPath"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public async Task Download(long bucketId, string blobPath, Stream content)
        {
            // A GET link is required. A PUT link fails here before any network call.
            if (Verb != HttpMethod.Get.Method)
                throw new InvalidOperationException(string.Format(Resources.WrongAccessTypeError,
                    Resources.Download));

            using var response = await GetResponseIncludingErrorsAsync(ToWebRequest());
            HandlePossibleResponseError(response, bucketId, blobPath);
            using var responseStream = response.GetResponseStream();
            // The data is appended at content's current position, and content is not rewound
            // afterwards, unlike the stream upload.
            await responseStream.CopyToAsync(content);
        }

        /// <summary>
        /// Check if the HttpWebResponse has a successful HTTP status and throw an error if not
        /// </summary>
        /// <param name="response"></param>
        /// <param name="bucketId"></param>
        /// <param name="blobPath"></param>
        /// <exception cref="UiPath.DocumentUnderstanding.Persistence.OrchestratorException"></exception>
        private static void HandlePossibleResponseError(HttpWebResponse response, long bucketId, string blobPath)
        {
            // The upload resource message is used for downloads too. Its arguments are the blob
            // path first, then the bucket id.
            if (!IsSuccessStatusCode(response.StatusCode))
                throw new OrchestratorException(
                    string.Format(Resources.UploadResponseError, blobPath, bucketId),
                    response.StatusCode);
        }

        /// <summary>
        /// Gets the HttpWebResponse, returning the error response when the server answers with a failure status
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private static async Task<HttpWebResponse> GetResponseIncludingErrorsAsync(HttpWebRequest req)
        {
            try
            {
                return (HttpWebResponse) await req.GetResponseAsync();
            }
            catch (WebException e) when (e.Response is HttpWebResponse errorResponse)
            {
                return errorResponse;
            }
        }

        /// <summary>
        /// Checks the http status code for success
        /// </summary>
        /// <param name="statusCode"></param>
        /// <returns>true fi success, false if not successful</returns>
        private static bool IsSuccessStatusCode(HttpStatusCode statusCode)
        {
            // Only the 2xx range passes: 200 and 299 succeed, 300 fails.
            return (int) statusCode >= 200 && (int) statusCode <= 299;
        }
    }
}
