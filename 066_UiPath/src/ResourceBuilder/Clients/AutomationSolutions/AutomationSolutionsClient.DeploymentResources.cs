
/*
 * Wraps the deployment endpoints of the automation solutions service under
 * "api/v2/deployments/{deploymentKey}". Each method follows the same path: check any required
 * argument, build a relative URL from escaped path segments and optional query parameters, send it
 * through the instance's _httpClient, collect the response headers, then branch on the numeric
 * status code. A 200 response is turned into the expected object by ReadObjectResponseAsync and
 * returned, and a null object raises an exception. Every other status ends in a thrown
 * System.Exception. All six methods use relative paths, so the shared HttpClient needs a
 * BaseAddress before any of them is called.
 */
#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended."
#pragma warning disable 114 // Disable "CS0114 '{derivedDto}.RaisePropertyChanged(String)' hides inherited member 'dtoBase.RaisePropertyChanged(String)'. To make the current member override that implementation, add the override keyword. Otherwise add the new keyword."
#pragma warning disable 472 // Disable "CS0472 The result of the expression is always 'true' since a value of type 'Int32' is never equal to 'null' of type 'Int32?'
#pragma warning disable 1573 // Disable "CS1573 Parameter '...' has no matching param tag in the XML comment"
#pragma warning disable 1591 // Disable "CS1591 Missing XML comment for publicly visible type or member '...'"
#pragma warning disable 8073 // Disable "CS8073 The result of the expression is always 'false' since a value of type 'Int32' is never equal to 'null' of type 'Int32?'"
#pragma warning disable 3016 // Disable "CS3016 Arrays as attribute arguments is not CLS-compliant"
#pragma warning disable 8603 // Disable "CS8603 Possible null reference return"
#pragma warning disable 8604 // Disable "CS8604 Possible null reference argument for parameter"
#pragma warning disable 8625 // Disable "CS8625 Converting null literal or possible null value to non-nullable type"
#pragma warning disable 8765 // Disable "CS8765 Nullability does not match (possibly because of nullability attributes)."

namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
    public partial class AutomationSolutionsClient : JsonSerializerClientBase, UiPath.ResourceBuilder.Clients.AutomationSolutions.IAutomationSolutionsClient
    {
        /// <summary>
        /// Reads the folder context of one folder within a deployment with a GET to
        /// ".../deployments/{deploymentKey}/folders/{folderKey}". It returns the FolderContextDto
        /// on 200 and throws for every other status. The 404 and 400 branches check that a problem
        /// body exists before they throw.
        /// </summary>
        public virtual async global::System.Threading.Tasks.Task<FolderContextDto> Deployments_GetDeploymentFolderContext2Async(global::System.Guid deploymentKey, global::System.Guid folderKey, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // The client comes from the instance rather than being created here, so all calls on
            // this object send through the same HttpClient and its settings.
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                // The request message is disposed when this block ends, after the response has
                // been read or an exception has been thrown.
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    // Asks the server for JSON, which matches what ReadObjectResponseAsync is
                    // given to parse in the branches below.
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/v2/deployments/");
                    // The Guid is formatted with the invariant culture and escaped, so the path
                    // segment does not depend on the current thread culture.
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/folders/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(folderKey, global::System.Globalization.CultureInfo.InvariantCulture)));

                    // RelativeOrAbsolute accepts the relative "api/v2/..." string, and HttpClient
                    // resolves it against its BaseAddress when sending.
                    request_.RequestUri = new global::System.Uri(urlBuilder_.ToString(), global::System.UriKind.RelativeOrAbsolute);
                    // ResponseHeadersRead makes SendAsync return once the headers arrive. The body
                    // is still unread and stays tied to response_, which is why the response is
                    // disposed only in the finally block after the branches have consumed it.
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        // Response headers and content headers are merged into one dictionary that
                        // is handed to ReadObjectResponseAsync. Content headers are written
                        // second, so if a name appears in both sets the content header's values
                        // replace the earlier entry.
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        // The status is cast to int so that it can be compared to plain numbers
                        // and concatenated into the exception messages.
                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<FolderContextDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            // A 200 whose body deserializes to null, for example a literal JSON
                            // null, is still treated as a failure and reported with its status
                            // code.
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 404)
                        {
                            // For 404 the body is parsed as ProblemDetails only to confirm that it
                            // is present. The exception thrown afterwards has a fixed message and
                            // does not carry those details.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        if (status_ == 400)
                        {
                            // The 400 branch runs the same steps as 404: a missing problem body
                            // gives the "Response was null" message, and otherwise the fixed
                            // server-error message is thrown.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // Any status not handled above lands here. The raw body text, or an
                            // empty string when there is no content, is placed into the message so
                            // the caller can see what the server sent.
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        // Because this runs in finally, the response and its body stream are
                        // released whether the method returns an object or throws.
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
        /// Lists the resources of a deployment with a GET to ".../resources", optionally narrowed
        /// by folder, kind and paging values. It is marked Obsolete, so code that calls it gets an
        /// obsolete-member warning. It returns a PageInfoDtoOfDeploymentResourceInfo on 200.
        /// </summary>
        [global::System.Obsolete]
        public virtual async global::System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentResources2Async(global::System.Guid deploymentKey, global::System.Guid? folderKey = null, string? kind = null, int? skip = null, int? take = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/v2/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/resources");
                    // The '?' is always appended, and each parameter that is present adds
                    // "name=value&". The trailing separator is trimmed further down, which keeps
                    // this step free of first-parameter checks.
                    urlBuilder_.Append('?');
                    // Only a null folderKey is left out. Any Guid value, including Guid.Empty, is
                    // sent.
                    if (folderKey != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("folderKey")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(folderKey, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (kind != null)
                    {
                        // The kind string is escaped through EscapeDataString, so characters such
                        // as '&' or '=' inside it cannot split into extra query parameters.
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("kind")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(kind, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // The test is against null only, so a skip of 0 is still added as "skip=0" and
                    // is not dropped.
                    if (skip != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("skip")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(skip, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (take != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("take")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(take, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // Removes the last character, which is either the final '&' or, when no
                    // parameter was set, the lone '?'. For example, with folderKey null, kind "x",
                    // skip null and take 20, the builder holds ".../resources?kind=x&take=20&",
                    // and this step trims it to ".../resources?kind=x&take=20". With every
                    // parameter null, ".../resources?" becomes ".../resources".
                    urlBuilder_.Length--;

                    request_.RequestUri = new global::System.Uri(urlBuilder_.ToString(), global::System.UriKind.RelativeOrAbsolute);
                    // The response body is read later by ReadObjectResponseAsync or
                    // ReadAsStringAsync inside the try block, which depends on response_ not
                    // having been disposed yet.
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        var status_ = (int)response_.StatusCode;
                        // On 200 the page of DeploymentResourceInfo is returned as parsed. A null
                        // result throws instead of reaching the caller.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<PageInfoDtoOfDeploymentResourceInfo>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 404)
                        {
                            // 404 and 400 are handled the same way here. After the problem body is
                            // checked for null, each throws the same fixed message, so a caller
                            // cannot tell the two apart from the exception message.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // For any other status, the response text becomes part of the thrown
                            // message.
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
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
        /// Posts a DeploymentsGetResourcesFilter as JSON to
        /// ".../deployments/{deploymentKey}/resources" and returns the resulting page of resources.
        /// It is the POST form of the same path that the obsolete query-string listing above reads
        /// with GET.
        /// </summary>
        public virtual async global::System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentFilteredResources2Async(global::System.Guid deploymentKey, DeploymentsGetResourcesFilter model, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // A null model is rejected before any HTTP request is built or sent, with the
            // parameter name as the exception argument.
            if (model == null)
                throw new System.ArgumentNullException("model");

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The model is serialized to UTF-8 bytes up front by the instance's
                    // _jsonSerializer, so the request has a fixed-length body. Serializer errors
                    // surface here, before the request is sent.
                    var content_ = new global::System.Net.Http.ByteArrayContent(_jsonSerializer.SerializeToUtf8Bytes(model));
                    // The content type is set on the content headers, not the request headers,
                    // because HttpClient only accepts Content-Type on HttpContent.
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/v2/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    // No query string is built; all filter values travel in the body, so this URL
                    // ends at "/resources".
                    urlBuilder_.Append("/resources");

                    request_.RequestUri = new global::System.Uri(urlBuilder_.ToString(), global::System.UriKind.RelativeOrAbsolute);
                    // The request_ using block disposes the request, together with the
                    // ByteArrayContent attached to it, after this exchange finishes.
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        var status_ = (int)response_.StatusCode;
                        // A 200 yields a PageInfoDtoOfDeploymentResourceInfo, the same page type
                        // that the GET listing returns.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<PageInfoDtoOfDeploymentResourceInfo>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 404)
                        {
                            // A 404 or 400 is answered with a ProblemDetails body. Its presence is
                            // checked, then a fixed-message exception is thrown.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // Other statuses, such as a 500, are reported with their code and raw
                            // body text.
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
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
        /// Lists the folders that hold a given resource of a deployment, with a GET to
        /// ".../resources/{resourceKey}/folders", and returns them as a read-only list of
        /// FolderDto.
        /// </summary>
        public virtual async global::System.Threading.Tasks.Task<global::System.Collections.Generic.IReadOnlyList<FolderDto>> Deployments_GetDeploymentResourceFolders2Async(global::System.Guid deploymentKey, string resourceKey, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // resourceKey is a reference type placed into the path, so it is required and a null
            // value stops the call before any request is built.
            if (resourceKey == null)
                throw new System.ArgumentNullException("resourceKey");

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/v2/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/resources/");
                    // EscapeDataString encodes reserved characters, so a resource key that
                    // contains '/' becomes "%2F" and stays a single path segment instead of adding
                    // levels to the route.
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(resourceKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/folders");

                    request_.RequestUri = new global::System.Uri(urlBuilder_.ToString(), global::System.UriKind.RelativeOrAbsolute);
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            // The 200 body is read as a JSON array into IReadOnlyList<FolderDto>.
                            // An empty array still gives a non-null list and is returned. Only a
                            // null result throws.
                            var objectResponse_ = await ReadObjectResponseAsync<global::System.Collections.Generic.IReadOnlyList<FolderDto>>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 404)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // The body text is read only when content exists, and the resulting
                            // message has the form "Operation returned invalid status code '400'.
                            // Inner message: '...'".
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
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
        /// Reads per-resource statistics for a deployment from ".../resource-stats", one page at a
        /// time, using the optional skip and take values. It returns a PageInfoDtoOfResourceStats
        /// on 200.
        /// </summary>
        public virtual async global::System.Threading.Tasks.Task<PageInfoDtoOfResourceStats> Deployments_GetDeploymentResourceStats2Async(global::System.Guid deploymentKey, int? skip = null, int? take = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/v2/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/resource-stats");
                    // Same query pattern as the resource listing: '?' first, then "name=value&"
                    // for each non-null paging value.
                    urlBuilder_.Append('?');
                    if (skip != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("skip")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(skip, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (take != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("take")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(take, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // Trims the trailing character. With skip 10 and take null,
                    // ".../resource-stats?skip=10&" becomes ".../resource-stats?skip=10". With
                    // both null, only the '?' is removed and the server receives no paging values.
                    urlBuilder_.Length--;

                    request_.RequestUri = new global::System.Uri(urlBuilder_.ToString(), global::System.UriKind.RelativeOrAbsolute);
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        var status_ = (int)response_.StatusCode;
                        // Any page returned on 200 is passed through unchanged. The values of skip
                        // and take are sent as given and are not checked for range on the client
                        // side.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<PageInfoDtoOfResourceStats>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 404)
                        {
                            // The 404 and 400 handling matches the other paged listings, and both
                            // end in the same fixed message.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // Any other status produces an exception that carries the numeric code
                            // and the response text.
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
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
        /// Lists tenant-level resources of a deployment from ".../tenantresources", paged by skip
        /// and take. It is marked Obsolete and returns the same DeploymentResourceInfo page type as
        /// the other listings.
        /// </summary>
        [global::System.Obsolete]
        public virtual async global::System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentTenantResources2Async(global::System.Guid deploymentKey, int? skip = null, int? take = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/v2/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/tenantresources");
                    // The query handling is the same as for resource stats. Only skip and take are
                    // supported, and a take of 0 is still sent because only null is omitted.
                    urlBuilder_.Append('?');
                    if (skip != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("skip")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(skip, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (take != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("take")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(take, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // Drops the final '&', or the '?' when no paging value was given, so the URL
                    // never ends in a separator.
                    urlBuilder_.Length--;

                    request_.RequestUri = new global::System.Uri(urlBuilder_.ToString(), global::System.UriKind.RelativeOrAbsolute);
                    // The send honours cancellationToken. Cancellation during the send or during
                    // the later body reads propagates as an exception, and the finally blocks
                    // still dispose the response and the request.
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            // A 200 is parsed into PageInfoDtoOfDeploymentResourceInfo and
                            // returned, provided the parsed object is not null.
                            var objectResponse_ = await ReadObjectResponseAsync<PageInfoDtoOfDeploymentResourceInfo>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 404)
                        {
                            // For 404, as for the 400 branch after it, the problem body must parse
                            // to a non-null object before the fixed server-error exception is
                            // thrown.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // Unlisted statuses end here with the status code and the body text in
                            // the message. The finally block below then releases the response.
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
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

#pragma warning restore  108
#pragma warning restore  114
#pragma warning restore  472
#pragma warning restore  1573
#pragma warning restore  1591
#pragma warning restore  8073
#pragma warning restore  3016
#pragma warning restore  8603
#pragma warning restore  8604
#pragma warning restore  8625
#pragma warning restore  8765
