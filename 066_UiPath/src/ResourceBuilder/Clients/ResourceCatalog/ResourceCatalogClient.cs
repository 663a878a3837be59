/*
 * A typed HTTP client for a resource catalog service, with one async method per remote operation.
 * Each method uses the shared _httpClient and follows the same path: add optional headers,
 * serialize a JSON body for POST calls, build a relative URL with an escaped query string, and
 * send. It then copies the response and content headers into one dictionary and branches on the
 * numeric status code, either returning the deserialized DTO or throwing. The methods keep no
 * state between calls and need no particular call order. They are virtual, so a subclass can
 * replace any one of them.
 */
namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    #pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended." when a dto is used as a base class for another dto.
    #pragma warning disable 114 // Disable "CS0114 '{derivedDto}.RaisePropertyChanged(String)' hides inherited member 'dtoBase.RaisePropertyChanged(String)'. To make the current member override that implementation, add the override keyword. Otherwise add the new keyword." when an object property is named the same as a type
    #pragma warning disable 472 // Disable "CS0472 The result of the expression is always 'false' since a value of type 'Int32' is never equal to 'null' of type 'Int32?' of comparisons against null of type `int?`

    using System = global::System;

    public partial class ResourceCatalogClient : JsonSerializerClientBase, IResourceCatalogClient
    {
        /// <summary>
        /// Sends GET Folders/Search and returns one page of folder results. Only the account id is
        /// required; every other argument is either a header or a query pair that is left out when
        /// null. skip and take are passed through unchanged with no range check, so the server
        /// decides what negative or very large values mean.
        /// </summary>
        public virtual async global::System.Threading.Tasks.Task<FolderHierarchyModelPageResultDto> Folders_SearchAsync(string x_UiPath_Internal_AccountId, string? name = null, global::System.Collections.Generic.IEnumerable<FolderType>? folderTypes = null, int? skip = null, int? take = null, string? x_Version = null, string? api_version = null, string? x_UiPath_Internal_TenantId = null, string? x_UIPATH_OrganizationUnitId = null, string? x_UIPATH_FolderPath = null, string? x_UIPATH_FolderPath_Encoded = null, string? x_UIPATH_FolderKey = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // client_ is the shared field, not a new client. disposeClient_ starts false and
            // nothing sets it, so the finally block at the end leaves the HttpClient open for
            // later calls. Each method in this class repeats this pairing.
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                // The using block disposes the request when it exits, including when an exception
                // is thrown. Disposing an HttpRequestMessage also disposes any Content attached to
                // it.
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // This check runs before any header or network work. Because the method is
                    // async, the ArgumentNullException reaches the caller through the returned
                    // task, not at the moment of the call. An empty string passes the check and is
                    // sent as an empty header value.
                    if (x_UiPath_Internal_AccountId == null)
                        throw new global::System.ArgumentNullException("x_UiPath_Internal_AccountId");
                    // TryAddWithoutValidation skips header-value parsing and returns false instead
                    // of throwing when it cannot add the value. The result is ignored here, so a
                    // rejected value is dropped without notice. The invariant culture keeps
                    // formatting independent of the thread's culture.
                    request_.Headers.TryAddWithoutValidation("X-UiPath-Internal-AccountId", ConvertToString(x_UiPath_Internal_AccountId, global::System.Globalization.CultureInfo.InvariantCulture));
                    // Each optional header is added only when its argument is non-null. The
                    // organization-unit, folder path, encoded folder path and folder key headers
                    // are independent of each other, and nothing here stops a caller from sending
                    // several of them together.
                    if (x_Version != null)
                        request_.Headers.TryAddWithoutValidation("X-Version", ConvertToString(x_Version, global::System.Globalization.CultureInfo.InvariantCulture));
                    if (x_UiPath_Internal_TenantId != null)
                        request_.Headers.TryAddWithoutValidation("X-UiPath-Internal-TenantId", ConvertToString(x_UiPath_Internal_TenantId, global::System.Globalization.CultureInfo.InvariantCulture));
                    if (x_UIPATH_OrganizationUnitId != null)
                        request_.Headers.TryAddWithoutValidation("X-UIPATH-OrganizationUnitId", ConvertToString(x_UIPATH_OrganizationUnitId, global::System.Globalization.CultureInfo.InvariantCulture));
                    if (x_UIPATH_FolderPath != null)
                        request_.Headers.TryAddWithoutValidation("X-UIPATH-FolderPath", ConvertToString(x_UIPATH_FolderPath, global::System.Globalization.CultureInfo.InvariantCulture));
                    if (x_UIPATH_FolderPath_Encoded != null)
                        request_.Headers.TryAddWithoutValidation("X-UIPATH-FolderPath-Encoded", ConvertToString(x_UIPATH_FolderPath_Encoded, global::System.Globalization.CultureInfo.InvariantCulture));
                    if (x_UIPATH_FolderKey != null)
                        request_.Headers.TryAddWithoutValidation("X-UIPATH-FolderKey", ConvertToString(x_UIPATH_FolderKey, global::System.Globalization.CultureInfo.InvariantCulture));
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    // Asks for JSON, the only response format this method tries to deserialize.
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    // The URL is built as a relative path. Every query pair is written with a
                    // trailing '&', and the extra character is removed once all pairs are in.
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("Folders/Search");
                    // The '?' is appended unconditionally. If no query pair follows it, the trim
                    // further down removes it.
                    urlBuilder_.Append('?');
                    // Both key and value go through Uri.EscapeDataString, so reserved characters
                    // cannot split the query. For example, a name of "a b&c" is sent as
                    // "a%20b%26c".
                    if (name != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("name")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(name, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // Each element produces its own pair under the same key, so two elements give
                    // "folderTypes=A&folderTypes=B&", where A and B are whatever ConvertToString
                    // renders. An empty sequence adds nothing, so it behaves the same as null. The
                    // sequence is enumerated exactly once, here.
                    if (folderTypes != null)
                    {
                        foreach (var item_ in folderTypes) {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("folderTypes")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(item_, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&'); }
                    }
                    // The test is against null, not zero, so skip = 0 is still sent as "skip=0".
                    if (skip != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("skip")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(skip, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (take != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("take")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(take, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // The query key is spelled with a hyphen, "api-version", even though the C#
                    // parameter name uses an underscore.
                    if (api_version != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("api-version")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(api_version, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // This drops the last character, which is either the trailing '&' of the final
                    // pair or the lone '?'. Example with skip = 20 and take = 10:
                    // "Folders/Search?skip=20&take=10&" becomes "Folders/Search?skip=20&take=10".
                    // With every optional argument null, "Folders/Search?" becomes
                    // "Folders/Search".
                    urlBuilder_.Length--;

                    var url_ = urlBuilder_.ToString();
                    // RelativeOrAbsolute keeps the path relative, and HttpClient resolves it
                    // against its BaseAddress using standard URI resolution. A base address
                    // without a trailing slash therefore loses its last segment, and with no base
                    // address at all SendAsync throws.
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    // With ResponseHeadersRead, the task completes as soon as the headers arrive,
                    // while the body is still unread on the connection. The response must
                    // therefore stay undisposed until the body is read below. The cancellation
                    // token covers sending and waiting for the headers.
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    // This is set to true right after the send and never changed. The finally
                    // block therefore disposes the response on the normal return and on every
                    // exception thrown after this point. If SendAsync itself throws, there is no
                    // response to dispose.
                    var disposeResponse_ = true;
                    try
                    {
                        // All headers are merged into one dictionary so that
                        // ReadObjectResponseAsync gets a single view of them. The dictionary uses
                        // the default string comparer, which is ordinal and case-sensitive, and
                        // assigning through the indexer overwrites an existing key instead of
                        // throwing on a duplicate.
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                        {
                            headers_[item_.Key] = item_.Value;
                        }

                        // Content headers are copied second, so when the same key appears in both
                        // sets, the content header's value is the one kept.
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                            {
                                headers_[item_.Key] = item_.Value;
                            }
                        }

                        var status_ = (int)response_.StatusCode;
                        // Only exactly 200 counts as success. A 201 or 204, for example, falls
                        // through to the else branch and throws, even though both are success
                        // codes.
                        if (status_ == 200)
                        {
                            // The helper receives the merged headers and the token, and returns a
                            // wrapper whose Object property holds the deserialized page.
                            var objectResponse_ = await ReadObjectResponseAsync<FolderHierarchyModelPageResultDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            // A 200 whose body deserializes to null, for example the JSON literal
                            // null, is treated as a failure, so this method never returns null.
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            // The whole body is read as text and placed in the exception message;
                            // missing content gives an empty inner message. For example, a 404
                            // with body "x" produces "Operation returned invalid status code
                            // '404'. Inner message: 'x'". This read does not take the cancellation
                            // token.
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <returns>OK</returns>
        public virtual async global::System.Threading.Tasks.Task<BatchProcessResponse> Gws_ProcessBatchAsync(string? x_Version = null, string? api_version = null, BatchProcessRequest? body = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_Version != null)
                        request_.Headers.TryAddWithoutValidation("X-Version", ConvertToString(x_Version, global::System.Globalization.CultureInfo.InvariantCulture));
                    // The body is passed to the serializer even when it is null, so the request
                    // carries whatever the serializer produces for null rather than an empty body.
                    // The bytes are built in full before sending.
                    var content_ = new global::System.Net.Http.ByteArrayContent(_jsonSerializer.SerializeToUtf8Bytes<BatchProcessRequest?>(body));
                    // The Content-Type is set on the content object, not on the request, because
                    // HttpClient keeps content headers separate from request headers.
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    // This method sends no path parameters. api-version is its only possible query
                    // pair.
                    urlBuilder_.Append("Gws/batch");
                    urlBuilder_.Append('?');
                    if (api_version != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("api-version")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(api_version, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // With api_version null, "Gws/batch?" is trimmed to "Gws/batch". With
                    // api_version "2", the URL becomes "Gws/batch?api-version=2".
                    urlBuilder_.Length--;

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                        {
                            headers_[item_.Key] = item_.Value;
                        }

                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                            {
                                headers_[item_.Key] = item_.Value;
                            }
                        }

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<BatchProcessResponse>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new global::System.Exception("Bad Request");
                        }
                        else
                        {
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Sends POST Maintenance/data-sync/batch with a DataSyncRequest body and returns a
        /// DataSyncResponse. Headers, body, URL trimming, status handling and disposal follow the
        /// same steps as the batch call above.
        /// </summary>
        public virtual async global::System.Threading.Tasks.Task<DataSyncResponse> Maintenance_SyncDataAsync(string? x_Version = null, string? api_version = null, DataSyncRequest? body = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_Version != null)
                        request_.Headers.TryAddWithoutValidation("X-Version", ConvertToString(x_Version, global::System.Globalization.CultureInfo.InvariantCulture));
                    // As in the batch call, a null body is still handed to the serializer, so the
                    // content is the serializer's rendering of null.
                    var content_ = new global::System.Net.Http.ByteArrayContent(_jsonSerializer.SerializeToUtf8Bytes<DataSyncRequest?>(body));
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    // api-version is the only query pair; when it is null, the '?' is removed and
                    // the URL is the bare path.
                    urlBuilder_.Append("Maintenance/data-sync/batch");
                    urlBuilder_.Append('?');
                    if (api_version != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("api-version")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(api_version, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    urlBuilder_.Length--;

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                        {
                            headers_[item_.Key] = item_.Value;
                        }

                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                            {
                                headers_[item_.Key] = item_.Value;
                            }
                        }

                        var status_ = (int)response_.StatusCode;
                        // A status of 200 returns the DTO, 400 throws "Bad Request", and any other
                        // status throws with the raw body text in the message.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DataSyncResponse>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new global::System.Exception("Bad Request");
                        }
                        else
                        {
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Sends POST Maintenance/data-sync/all. mode and ignoreMissingSources go into the query
        /// string, and the string collection is sent as the JSON body. The result is the same
        /// DataSyncResponse type that the batch sync returns.
        /// </summary>
        public virtual async global::System.Threading.Tasks.Task<DataSyncResponse> Maintenance_DataSyncAllAsync(DataSyncMode? mode = null, bool? ignoreMissingSources = null, string? x_Version = null, string? api_version = null, global::System.Collections.Generic.IEnumerable<string>? body = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_Version != null)
                        request_.Headers.TryAddWithoutValidation("X-Version", ConvertToString(x_Version, global::System.Globalization.CultureInfo.InvariantCulture));
                    // The collection is serialized as a whole, so an empty sequence and a null
                    // sequence can produce different bodies depending on the serializer. No
                    // element is checked here.
                    var content_ = new global::System.Net.Http.ByteArrayContent(_jsonSerializer.SerializeToUtf8Bytes<global::System.Collections.Generic.IEnumerable<string>?>(body));
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("Maintenance/data-sync/all");
                    urlBuilder_.Append('?');
                    if (mode != null)
                    {
                        // The enum value is written through ConvertToString and then escaped; its
                        // exact text depends on that conversion.
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("mode")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(mode, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (ignoreMissingSources != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("ignoreMissingSources")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(ignoreMissingSources, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (api_version != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("api-version")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(api_version, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // Example: with mode set and the other query arguments null,
                    // "Maintenance/data-sync/all?mode=M&" is trimmed to
                    // "Maintenance/data-sync/all?mode=M", where M is the converted enum value.
                    urlBuilder_.Length--;

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                        {
                            headers_[item_.Key] = item_.Value;
                        }

                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                            {
                                headers_[item_.Key] = item_.Value;
                            }
                        }

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DataSyncResponse>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new global::System.Exception("Bad Request");
                        }
                        else
                        {
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Sends GET to the same path that the bulk sync method POSTs to, and returns a read-only
        /// list of tenant status entries. Only the HTTP method tells the two calls apart. skip,
        /// take and includeDetails are optional query pairs.
        /// </summary>
        public virtual async global::System.Threading.Tasks.Task<global::System.Collections.Generic.IReadOnlyList<TenantStatusDto>> Maintenance_AllAsync(int? skip = null, int? take = null, bool? includeDetails = null, string? x_Version = null, string? api_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_Version != null)
                        request_.Headers.TryAddWithoutValidation("X-Version", ConvertToString(x_Version, global::System.Globalization.CultureInfo.InvariantCulture));
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    // This path is identical to the one in the POST method above; changing it here
                    // does not change that call.
                    urlBuilder_.Append("Maintenance/data-sync/all");
                    urlBuilder_.Append('?');
                    if (skip != null)
                    {
                        // As with the folder search, the null test means skip = 0 is still sent as
                        // "skip=0".
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("skip")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(skip, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (take != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("take")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(take, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (includeDetails != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("includeDetails")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(includeDetails, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (api_version != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("api-version")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(api_version, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    urlBuilder_.Length--;

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                        {
                            headers_[item_.Key] = item_.Value;
                        }

                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                            {
                                headers_[item_.Key] = item_.Value;
                            }
                        }

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            // The body is read as an IReadOnlyList, so a JSON array is expected.
                            // An empty array is a valid result, while a null body throws below.
                            var objectResponse_ = await ReadObjectResponseAsync<global::System.Collections.Generic.IReadOnlyList<TenantStatusDto>>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Sends GET Maintenance/data-sync/{tenantKey} and returns that tenant's status entries.
        /// Because tenantKey is a Guid, which is a value type, there is no null check; Guid.Empty
        /// is formatted and sent like any other value.
        /// </summary>
        public virtual async global::System.Threading.Tasks.Task<global::System.Collections.Generic.IReadOnlyList<TenantStatusDto>> Maintenance_TenantAsync(global::System.Guid tenantKey, bool? latestOnly = null, bool? includeDetails = null, string? x_Version = null, string? api_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_Version != null)
                        request_.Headers.TryAddWithoutValidation("X-Version", ConvertToString(x_Version, global::System.Globalization.CultureInfo.InvariantCulture));
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    // The trailing slash here makes the key the last path segment instead of
                    // joining it onto "data-sync".
                    urlBuilder_.Append("Maintenance/data-sync/");
                    // The key is escaped like a query value, so any reserved character in its text
                    // stays inside the one segment.
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(tenantKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append('?');
                    if (latestOnly != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("latestOnly")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(latestOnly, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (includeDetails != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("includeDetails")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(includeDetails, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (api_version != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("api-version")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(api_version, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // Example: with only latestOnly set, ".../{key}?latestOnly=V&" is trimmed to
                    // ".../{key}?latestOnly=V". With no query arguments, only the bare path with
                    // the key remains.
                    urlBuilder_.Length--;

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                        {
                            headers_[item_.Key] = item_.Value;
                        }

                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                            {
                                headers_[item_.Key] = item_.Value;
                            }
                        }

                        var status_ = (int)response_.StatusCode;
                        // Only 200 returns data. Any other status, including 400, falls through to
                        // the generic exception that carries the body text.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<global::System.Collections.Generic.IReadOnlyList<TenantStatusDto>>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }
    }
}
