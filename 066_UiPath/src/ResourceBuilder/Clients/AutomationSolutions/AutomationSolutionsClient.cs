/*
 * Wraps several deployment endpoints as typed async calls. Each call builds a relative URL under
 * api/deployments/{deploymentKey}, sends it through the _httpClient field and turns the reply into
 * either a deserialized DTO or an exception. Every method takes the same path: an optional version
 * header, the HTTP method and Accept header, URL assembly with escaped path and query values,
 * SendAsync, a merged header dictionary, then a branch on the numeric status code. Response bodies
 * are read through ReadObjectResponseAsync and request bodies through _jsonSerializer, both
 * defined outside this file. No method here writes a field, so the calls need no set order.
 */
#pragma warning disable 108
#pragma warning disable 114
#pragma warning disable 472
#pragma warning disable 612
#pragma warning disable 1573
#pragma warning disable 1591
#pragma warning disable 8073
#pragma warning disable 3016
#pragma warning disable 8603
#pragma warning disable 8604
#pragma warning disable 8625
#pragma warning disable CS8618
#pragma warning disable CS0108
namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
    using System = global::System;

    public partial class AutomationSolutionsClient : JsonSerializerClientBase, IAutomationSolutionsClient
    {
        /// <returns>OK</returns>
        public virtual async global::System.Threading.Tasks.Task<global::System.Collections.Generic.IReadOnlyList<FolderDto>> Deployments_GetDeploymentResourceFoldersAsync(global::System.Guid deploymentKey, string resourceKey, string x_uipath_as_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // resourceKey becomes a path segment, so a null value is rejected with
            // ArgumentNullException before any request object or URL is built.
            if (resourceKey == null)
                throw new global::System.ArgumentNullException("resourceKey");

            // The HttpClient comes from the class field and is reused across calls. disposeClient_
            // starts false and nothing in this method sets it, so the outer finally leaves the
            // client open for later requests.
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                // The request message lives only inside this using block. The error branches also
                // dispose it just before throwing, and the using disposes it again on the way out.
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The version header is added only when the caller passes one.
                    // TryAddWithoutValidation skips header-format checks and returns false instead
                    // of throwing when the value cannot be added.
                    if (x_uipath_as_version != null)
                        request_.Headers.TryAddWithoutValidation("x-uipath-as-version", ConvertToString(x_uipath_as_version, global::System.Globalization.CultureInfo.InvariantCulture));
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    // Accept is fixed to application/json because the success branch deserializes
                    // the body as JSON.
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    // Path example: resourceKey "a/b" becomes
                    // "api/deployments/{key}/resources/a%2Fb/folders". EscapeDataString encodes
                    // the slash, so a key cannot add extra path segments.
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/resources/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(resourceKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/folders");
                    var url_ = urlBuilder_.ToString();
                    // RelativeOrAbsolute keeps the path relative, so HttpClient resolves it
                    // against its BaseAddress. If no BaseAddress is set, SendAsync rejects a
                    // relative URI.
                    request_.RequestUri = new System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    // With ResponseHeadersRead the await completes once headers arrive, and the
                    // body stays unread until ReadObjectResponseAsync or ReadAsStringAsync
                    // consumes it. Disposing the response in the finally below releases it.
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    // The flag stays true on every path through this method, so the finally
                    // disposes the response after a return as well as after any throw.
                    var disposeResponse_ = true;
                    try
                    {
                        // Response headers and content headers are merged into one dictionary that
                        // is handed to ReadObjectResponseAsync. A content header with the same key
                        // as a response header replaces the earlier value.
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        // The status is compared as an int, and only the codes listed below get
                        // their own branch. Any other code, including other 2xx values such as
                        // 201, falls through to the final else and throws.
                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            // The body is deserialized into a read-only list of folders. If the
                            // result's Object is null, that is treated as a failure and not
                            // returned, so this method never hands null to its caller.
                            var objectResponse_ = await ReadObjectResponseAsync<global::System.Collections.Generic.IReadOnlyList<FolderDto>>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                // The message embeds the status code, so a 200 with an empty
                                // result reads "Response was null, but status code was '200' which
                                // was not expected.".
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            // Null was already ruled out above; the null-forgiving operator only
                            // quiets the nullability analysis.
                            return objectResponse_.Object!;
                        }
                        else
                        if (status_ == 404)
                        {
                            // For 404 the body is parsed as ProblemDetails. The parsed object only
                            // feeds the null check that follows, so a 404 with no usable body
                            // produces the "Response was null" message instead of the generic one.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            {
                                // A parsed 404 ends as a plain System.Exception with a fixed
                                // message. That message carries neither the status code nor the
                                // problem details returned by the server.
                                var aggregateEx_ = new global::System.Exception("A server side error occurred.");
                                request_.Dispose();
                                throw aggregateEx_;
                            }
                        }
                        else
                        {
                            // Every unlisted status reads the raw body as text, or uses an empty
                            // string when there is no content. For example, status 500 with body
                            // "boom" yields "Operation returned invalid status code '500'. Inner
                            // message: 'boom'".
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var e = new global::System.Exception(string.Format("Operation returned invalid status code '{0}'. Inner message: '{1}'", status_, responseText_));
                            request_.Dispose();
                            // The response is disposed here before the throw. The finally below
                            // disposes it once more, because disposeResponse_ is still true.
                            if (response_ != null) response_.Dispose();
                            throw e;
                        }
                    }
                    finally
                    {
                        // This is the single point that releases the response for the success and
                        // error paths alike, including the header-only read started by SendAsync.
                        if (disposeResponse_)
                            response_.Dispose();
                    }

                }
            }
            finally
            {
                // This finally runs after the request has already been disposed by its using
                // block. With disposeClient_ false, the shared client survives.
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <returns>OK</returns>
        public virtual async global::System.Threading.Tasks.Task<PageInfoDtoOfResourceStats> Deployments_GetDeploymentResourceStatsAsync(global::System.Guid deploymentKey, int? skip = null, int? take = null, string x_uipath_as_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // Fetches one page of resource statistics for a deployment. Unlike the folders call,
            // it also sends skip and take as optional paging values and maps a 400 reply to an
            // exception.
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_uipath_as_version != null)
                        request_.Headers.TryAddWithoutValidation("x-uipath-as-version", ConvertToString(x_uipath_as_version, global::System.Globalization.CultureInfo.InvariantCulture));
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/resource-stats");
                    // The '?' is appended unconditionally, and each included parameter ends with
                    // '&'. This guarantees exactly one surplus character that the trim below
                    // removes.
                    urlBuilder_.Append('?');
                    if (skip != null)
                    {
                        // skip is included only when it has a value, and its number is formatted
                        // through ConvertToString with the invariant culture before escaping.
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("skip")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(skip, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (take != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("take")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(take, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // The last character is dropped. With skip=20 and take=null,
                    // "...resource-stats?skip=20&" becomes "...?skip=20". With both null,
                    // "...resource-stats?" becomes "...resource-stats", so no dangling '?' is
                    // sent.
                    urlBuilder_.Length--;

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        var status_ = (int)response_.StatusCode;
                        // Only a 200 reply returns a page object. A null deserialization result
                        // throws instead, as in the folders call.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<PageInfoDtoOfResourceStats>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            return objectResponse_.Object!;
                        }
                        else
                        if (status_ == 404)
                        {
                            // A 404 with a readable ProblemDetails body ends in the same generic
                            // server-side exception used for 400. The two can only be told apart
                            // by the null-body message, which includes the code.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            {
                                var aggregateEx_ = new global::System.Exception("A server side error occurred.");
                                request_.Dispose();
                                throw aggregateEx_;
                            }
                        }
                        else
                        if (status_ == 400)
                        {
                            // A 400 reply is handled exactly like 404. The problem details are
                            // parsed, checked for null and then dropped in favour of the generic
                            // exception.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            {
                                var aggregateEx_ = new global::System.Exception("A server side error occurred.");
                                request_.Dispose();
                                throw aggregateEx_;
                            }
                        }
                        else
                        {
                            // Statuses other than 200, 404 and 400 put the raw response text into
                            // the exception message, so the server's own explanation is kept only
                            // on this path.
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var e = new global::System.Exception(string.Format("Operation returned invalid status code '{0}'. Inner message: '{1}'", status_, responseText_));
                            request_.Dispose();
                            if (response_ != null) response_.Dispose();
                            throw e;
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
        [global::System.Obsolete]
        public virtual async global::System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentTenantResourcesAsync(global::System.Guid deploymentKey, int? skip = null, int? take = null, string x_uipath_as_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // Pages through the tenant resources of a deployment, using the same skip/take query
            // building and status handling as the resource-stats call. The method carries the
            // Obsolete attribute, so callers get a build-time warning when they use it.
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_uipath_as_version != null)
                        request_.Headers.TryAddWithoutValidation("x-uipath-as-version", ConvertToString(x_uipath_as_version, global::System.Globalization.CultureInfo.InvariantCulture));
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    // With take=50 and skip=null the final URL is
                    // "api/deployments/{key}/tenantresources?take=50" after the trailing '&' is
                    // trimmed below.
                    urlBuilder_.Append("/tenantresources");
                    urlBuilder_.Append('?');
                    if (skip != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("skip")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(skip, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (take != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("take")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(take, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // This trim relies on the unconditional '?' above. Removing that Append would
                    // make this line cut the last path character when both values are null.
                    urlBuilder_.Length--;

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        var status_ = (int)response_.StatusCode;
                        // Success is 200 only. The body is deserialized into a page of deployment
                        // resource infos, and a null result throws.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<PageInfoDtoOfDeploymentResourceInfo>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            return objectResponse_.Object!;
                        }
                        else
                        if (status_ == 404)
                        {
                            // The 404 branch parses ProblemDetails purely to decide between the
                            // null-body message and the generic server-side message.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            {
                                var aggregateEx_ = new global::System.Exception("A server side error occurred.");
                                request_.Dispose();
                                throw aggregateEx_;
                            }
                        }
                        else
                        if (status_ == 400)
                        {
                            // Same handling as 404: a parsed 400 body leads to the fixed "A server
                            // side error occurred." exception.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            {
                                var aggregateEx_ = new global::System.Exception("A server side error occurred.");
                                request_.Dispose();
                                throw aggregateEx_;
                            }
                        }
                        else
                        {
                            // Any other status reads the body text for the message, then disposes
                            // the request and response before throwing.
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var e = new global::System.Exception(string.Format("Operation returned invalid status code '{0}'. Inner message: '{1}'", status_, responseText_));
                            request_.Dispose();
                            if (response_ != null) response_.Dispose();
                            throw e;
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
        /// Starts an uninstall of a deployment with a body-less POST. instanceId is optional, and
        /// success is a DeploymentRunResponse returned with 202 Accepted.
        /// </summary>
        public virtual async global::System.Threading.Tasks.Task<DeploymentRunResponse> Deployments_UninstallAsync(global::System.Guid deploymentKey, string instanceId = null, string x_uipath_as_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_uipath_as_version != null)
                        request_.Headers.TryAddWithoutValidation("x-uipath-as-version", ConvertToString(x_uipath_as_version, global::System.Globalization.CultureInfo.InvariantCulture));
                    // The POST carries an empty string body, yet the content still declares UTF-8
                    // application/json, so the request is sent with that Content-Type and a
                    // zero-length body.
                    request_.Content = new global::System.Net.Http.StringContent(string.Empty, global::System.Text.Encoding.UTF8, "application/json");
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/uninstall");
                    urlBuilder_.Append('?');
                    // instanceId is added only when non-null and is escaped, so an id of "x y" is
                    // sent as "instanceId=x%20y".
                    if (instanceId != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("instanceId")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(instanceId, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // With no instanceId, "…/uninstall?" is trimmed to "…/uninstall". With one,
                    // only the trailing '&' is removed.
                    urlBuilder_.Length--;

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        var status_ = (int)response_.StatusCode;
                        // Only 202 counts as success here; there are no 404 or 400 branches. A 200
                        // reply goes to the else branch and throws with "invalid status code
                        // '200'" plus the body text.
                        if (status_ == 202)
                        {
                            // The 202 body must deserialize to a non-null DeploymentRunResponse,
                            // otherwise the method throws even though the server accepted the
                            // request.
                            var objectResponse_ = await ReadObjectResponseAsync<DeploymentRunResponse>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            return objectResponse_.Object!;
                        }
                        else
                        {
                            // This is the single failure path for this call, so every non-202
                            // status, including 404 and 400, surfaces its raw body text in the
                            // exception message.
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var e = new global::System.Exception(string.Format("Operation returned invalid status code '{0}'. Inner message: '{1}'", status_, responseText_));
                            request_.Dispose();
                            if (response_ != null) response_.Dispose();
                            throw e;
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
        public virtual async global::System.Threading.Tasks.Task<DeploymentValidationContext> Deployments_GetDeploymentContextAsync(global::System.Guid deploymentKey, string x_uipath_as_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // Reads the validation context of a deployment with a plain GET. The URL has no query
            // string, so no trailing-character trim is needed.
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_uipath_as_version != null)
                        request_.Headers.TryAddWithoutValidation("x-uipath-as-version", ConvertToString(x_uipath_as_version, global::System.Globalization.CultureInfo.InvariantCulture));
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    // The URL is just the escaped deploymentKey between fixed segments, for
                    // example "api/deployments/{key}/context".
                    urlBuilder_.Append("/context");
                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        var status_ = (int)response_.StatusCode;
                        // A 200 returns the DeploymentValidationContext, and a null
                        // deserialization result throws.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DeploymentValidationContext>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            return objectResponse_.Object!;
                        }
                        else
                        if (status_ == 404)
                        {
                            // Here too, a 404 body is parsed only for the null check before the
                            // generic exception is thrown.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            {
                                var aggregateEx_ = new global::System.Exception("A server side error occurred.");
                                request_.Dispose();
                                throw aggregateEx_;
                            }
                        }
                        else
                        if (status_ == 400)
                        {
                            // 400 follows the same pattern as 404, so a caller sees the same
                            // exception type and message for both once the body parses.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            {
                                var aggregateEx_ = new global::System.Exception("A server side error occurred.");
                                request_.Dispose();
                                throw aggregateEx_;
                            }
                        }
                        else
                        {
                            // Unlisted statuses keep the response text in the message, for example
                            // status 409 with body "conflict" gives "... '409'. Inner message:
                            // 'conflict'".
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var e = new global::System.Exception(string.Format("Operation returned invalid status code '{0}'. Inner message: '{1}'", status_, responseText_));
                            request_.Dispose();
                            if (response_ != null) response_.Dispose();
                            throw e;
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
        public virtual async global::System.Threading.Tasks.Task<DeploymentResourceReplacementDto> Deployments_LinkExistingResourceAsync(global::System.Guid deploymentKey, DeploymentResourceLinkRequest request, string x_uipath_as_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // The link request is the JSON body, so null is rejected before serialization.
            // deploymentKey is a Guid value and needs no null check.
            if (request == null)
                throw new global::System.ArgumentNullException("request");

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_uipath_as_version != null)
                        request_.Headers.TryAddWithoutValidation("x-uipath-as-version", ConvertToString(x_uipath_as_version, global::System.Globalization.CultureInfo.InvariantCulture));
                    // The request object is serialized straight to UTF-8 bytes by the injected
                    // _jsonSerializer, which avoids an intermediate string.
                    var json_ = _jsonSerializer.SerializeToUtf8Bytes<DeploymentResourceLinkRequest>(request);
                    var content_ = new global::System.Net.Http.ByteArrayContent(json_);
                    // ByteArrayContent does not set a Content-Type of its own, so application/json
                    // is set here explicitly.
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    // The deployment key is the only variable part of the POST target, so the body
                    // alone identifies which resource to link.
                    urlBuilder_.Append("/link");
                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        var status_ = (int)response_.StatusCode;
                        // A 200 returns the DeploymentResourceReplacementDto produced by the link,
                        // and a null body throws.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DeploymentResourceReplacementDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            return objectResponse_.Object!;
                        }
                        else
                        if (status_ == 404)
                        {
                            // A 404 body parses to ProblemDetails and then ends in the generic
                            // server-side exception.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            {
                                var aggregateEx_ = new global::System.Exception("A server side error occurred.");
                                request_.Dispose();
                                throw aggregateEx_;
                            }
                        }
                        else
                        if (status_ == 400)
                        {
                            // A 400 reply is treated the same way as 404, with the problem details
                            // read only for the null check.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                var ___exception = new global::System.Exception(string.Format("Response was null, but status code was '{0}' which was not expected.", (int)response_.StatusCode));
                                request_.Dispose();
                                throw ___exception;
                            }
                            {
                                var aggregateEx_ = new global::System.Exception("A server side error occurred.");
                                request_.Dispose();
                                throw aggregateEx_;
                            }
                        }
                        else
                        {
                            // Other statuses, such as 500, carry the raw body text into the
                            // exception. The request and response are disposed before the throw,
                            // and the finally disposes the response again.
                            var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var e = new global::System.Exception(string.Format("Operation returned invalid status code '{0}'. Inner message: '{1}'", status_, responseText_));
                            request_.Dispose();
                            if (response_ != null) response_.Dispose();
                            throw e;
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
                // disposeClient_ is still false at this point, so the shared client stays open for
                // later calls, just as in every other method in this file.
                if (disposeClient_)
                    client_.Dispose();
            }
        }
    }
}
