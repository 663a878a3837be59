/*
 * Wraps a set of solution and v2 deployment REST endpoints as async methods on
 * AutomationSolutionsClient, each sending one HTTP request through the shared _httpClient and
 * turning the reply into a typed result or an exception. Every method follows the same path: build
 * an HttpRequestMessage (tenant header for the solution endpoints, a JSON Accept header, and a
 * JSON body from _jsonSerializer where one is needed), form a relative URL, send it, merge
 * response headers, then branch on the status code. Success bodies are deserialized through
 * ReadObjectResponseAsync, and any other status becomes a System.Exception that carries the status
 * code and, where the code reads it, the body text. The calls are independent of one another: each
 * reads the shared fields and keeps no other state, so no call order is required.
 */
namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
	public partial class AutomationSolutionsClient : JsonSerializerClientBase, IAutomationSolutionsClient
	{
        /// <summary>
        /// Delete Solution Project.
        /// </summary>
        /// <returns>Solution project deleted successfully.</returns>
        /// <exception cref="global::System.Exception">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<SolutionUninstallResult> SolutionProjects_DeleteAsync(global::System.Guid tenantKey, global::System.Guid solutionKey, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // Borrows the class's shared client for this one call. The request below uses a
            // relative URI, so it only resolves when that client has a BaseAddress; without one,
            // HttpClient.SendAsync throws InvalidOperationException.
            var httpClient = _httpClient;
            // disposeClient is set false here and nothing in the method changes it, so the outer
            // finally never disposes the shared client. The client's lifetime stays with whoever
            // supplied _httpClient, which lets many calls reuse one connection pool.
            var disposeClient = false;
            try
            {
                // The using block disposes the request message, and with it any content attached
                // to it, whether the method ends by returning or by throwing.
                using (var request = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The tenant key travels as the X-UIPATH-TenantId header rather than in the
                    // URL, formatted with the invariant culture. TryAddWithoutValidation adds the
                    // value without the header parser checking its format.
                    request.Headers.TryAddWithoutValidation("X-UIPATH-TenantId", ConvertToString(tenantKey, global::System.Globalization.CultureInfo.InvariantCulture));
                    // The uninstall call is a POST whose body is an empty UTF-8 string tagged
                    // application/json. A Content-Type header is therefore sent even though
                    // nothing is serialized.
                    request.Content = new global::System.Net.Http.StringContent(string.Empty, global::System.Text.Encoding.UTF8, "application/json");
                    request.Method = new global::System.Net.Http.HttpMethod("POST");
                    // Asks the server for JSON, which matches the deserializer used on the 200 and
                    // 202 branches.
                    request.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/v1/solutions/");
                    // The solution key is turned into text with the invariant culture and then
                    // percent-escaped. This keeps it as exactly one path segment between
                    // 'solutions/' and '/uninstall'.
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(solutionKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/uninstall");

                    var url_ = urlBuilder_.ToString();
                    // RelativeOrAbsolute lets the path stay relative, for example
                    // 'api/v1/solutions/{key}/uninstall'. HttpClient joins that path to its base
                    // address at send time.
                    request.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    // ResponseHeadersRead makes SendAsync complete as soon as the status line and
                    // headers arrive, before the body has been read. The body is then read by
                    // ReadObjectResponseAsync or ReadAsStringAsync, so the response must stay
                    // undisposed until the finally below. ConfigureAwait(false) avoids resuming on
                    // a captured synchronization context.
                    var response_ = await httpClient.SendAsync(request, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    // disposeResponse starts true and is never cleared in this method. The finally
                    // therefore disposes the response on every exit: a normal return, a status
                    // error, or a failure while deserializing.
                    var disposeResponse = true;
                    try
                    {
                        // Response headers and content headers are merged into one dictionary so
                        // ReadObjectResponseAsync receives both. Content headers are copied
                        // second, so a name present in both sets ends up with the content header's
                        // values.
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        // Content or its header collection can be null for some responses;
                        // skipping them then leaves only the response headers in the dictionary.
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        // The numeric status is compared as a decimal string. For example,
                        // HttpStatusCode.Accepted casts to 202 and becomes "202".
                        var status_ = ((int)response_.StatusCode).ToString();
                        // 200 and 202 are handled the same way: both bodies are deserialized as
                        // SolutionUninstallResult and returned. Callers cannot tell from the
                        // result which of the two statuses arrived.
                        if (status_ == "200")
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<SolutionUninstallResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            // A success status whose body deserializes to a null object is turned
                            // into an exception, so this method never hands back null.
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == "202")
                        {
                            // The accepted (202) branch repeats the 200 handling, including the
                            // rejection of a null object.
                            var objectResponse_ = await ReadObjectResponseAsync<SolutionUninstallResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            // Any other status lands here, including other 2xx codes such as 204.
                            // The raw body text, or an empty string when there is no content, is
                            // placed in the exception message. This read takes no cancellation
                            // token, so the token passed in does not interrupt it.
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // Failures surface as plain System.Exception with the status code in
                            // the message text. A caller that must branch on a particular status
                            // has to inspect that message, because the exception type is the same
                            // for every status.
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        // Runs after the return value has been fully deserialized, so disposal
                        // never cuts off a body that is still being read.
                        if (disposeResponse)
                        {
                            response_.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (disposeClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Get Debug Overwrites
        /// </summary>
        /// <returns>Success</returns>
        /// <exception cref="global::System.Exception">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<DebugOverwritesResult> SolutionProjects_GetDebugOverwritesAsync(global::System.Guid tenantKey, global::System.Guid solutionKey, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // Same lifetime rule as the uninstall call: the shared client is borrowed for the
            // request and left open afterwards.
            var httpClient = _httpClient;
            var disposeClient = false;
            try
            {
                using (var request = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The tenant header scopes this request. Unlike the uninstall call, this GET
                    // sends no body and so sets no Content-Type.
                    request.Headers.TryAddWithoutValidation("X-UIPATH-TenantId", ConvertToString(tenantKey, global::System.Globalization.CultureInfo.InvariantCulture));
                    request.Method = new global::System.Net.Http.HttpMethod("GET");
                    request.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/v1/solutions/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(solutionKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    // The resulting path is 'api/v1/solutions/{escaped
                    // solutionKey}/projects/debug/overwrites', still relative to the client's base
                    // address.
                    urlBuilder_.Append("/projects/debug/overwrites");

                    var url_ = urlBuilder_.ToString();
                    request.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    // Headers-only completion again; the body stays on the connection until the
                    // 200 branch deserializes it or the error branch reads it as text.
                    var response_ = await httpClient.SendAsync(request, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse = true;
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

                        var status_ = ((int)response_.StatusCode).ToString();
                        // Only 200 counts as success here. A 202 or 204 falls into the
                        // invalid-status branch and throws.
                        if (status_ == "200")
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DebugOverwritesResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            // An empty or null deserialized result is not passed on as an empty
                            // DebugOverwritesResult; it becomes an exception.
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            // The error body is included verbatim, so a large server error page
                            // ends up entirely inside the exception message.
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse)
                        {
                            response_.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (disposeClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Get statuses for the projects inside a solution.
        /// </summary>
        /// <returns>Projects statuses available for the requested organization</returns>
        /// <exception cref="global::System.Exception">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<SolutionStatusResponse> SolutionProjects_GetStatusAsync(global::System.Guid tenantKey, SolutionStatusRequest request, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // This check runs before any network work, so a null argument fails at once with
            // ArgumentNullException and nothing is sent.
            if (request == null)
                throw new global::System.ArgumentNullException("request");

            var httpClient = _httpClient;
            var disposeClient = false;
            try
            {
                // The HTTP message is named request_ because the method parameter already uses the
                // name request.
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The tenant still comes from the header even though the rest of the query
                    // travels in the body.
                    request_.Headers.TryAddWithoutValidation("X-UIPATH-TenantId", ConvertToString(tenantKey, global::System.Globalization.CultureInfo.InvariantCulture));
                    // The DTO is serialized to UTF-8 JSON bytes by the class's _jsonSerializer.
                    // ByteArrayContent carries no media type of its own, so the next line sets
                    // application/json explicitly.
                    var content_ = new global::System.Net.Http.ByteArrayContent(_jsonSerializer.SerializeToUtf8Bytes<SolutionStatusRequest>(request));
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    // A POST is used to send a structured body, even though the endpoint returns
                    // status data.
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    // This endpoint has no key in its path, 'api/v1/solutions/status'. The
                    // solution selection travels in the serialized request body.
                    urlBuilder_.Append("api/v1/solutions/status");

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    // The message sent is request_, the HTTP envelope, not the DTO parameter named
                    // request.
                    var response_ = await httpClient.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse = true;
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

                        var status_ = ((int)response_.StatusCode).ToString();
                        // Only 200 yields a SolutionStatusResponse; every other status throws.
                        if (status_ == "200")
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<SolutionStatusResponse>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            // A non-200 reply with no content gives a message ending in "Inner
                            // message: ''".
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse)
                        {
                            response_.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (disposeClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Get deployment solution validation result
        /// </summary>
        /// <returns>The validation result</returns>
        /// <exception cref="global::System.Exception">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<DeploymentValidationResultV2Dto> Deployments_GetValidationResult2Async(global::System.Guid deploymentKey, SolutionDeploymentAction? deploymentAction = default, DeploymentValidationErrorType? errorKind = default, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // The v2 deployment methods below use the same borrowed-client and dispose-response
            // pattern as the solution methods above.
            var httpClient = _httpClient;
            var disposeClient = false;
            try
            {
                using (var request = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The v2 deployment endpoints send no tenant header; the deployment key in the
                    // path identifies the resource.
                    request.Method = new global::System.Net.Http.HttpMethod("GET");
                    request.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/v2/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/validation-result");
                    // The '?' is appended unconditionally, and each present filter then adds
                    // 'name=value&'. The string therefore always ends with exactly one extra
                    // character, which is trimmed below.
                    urlBuilder_.Append('?');
                    // A null optional is left out of the query entirely rather than sent as an
                    // empty value.
                    if (deploymentAction != null)
                    {
                        // Both the name and the value are escaped. The value is whatever text
                        // ConvertToString produces for the enum member, formatted with the
                        // invariant culture.
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("deploymentAction")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentAction, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (errorKind != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("errorKind")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(errorKind, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // Dropping the last character removes either the trailing '&' or, when both
                    // filters are null, the lone '?'. Trace: with both null,
                    // '.../validation-result?' becomes '.../validation-result'. With only
                    // errorKind set to V, '...?errorKind=V&' becomes '...?errorKind=V'.
                    urlBuilder_.Length--;

                    var url_ = urlBuilder_.ToString();
                    request.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await httpClient.SendAsync(request, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse = true;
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

                        var status_ = ((int)response_.StatusCode).ToString();
                        // A 200 body is read as DeploymentValidationResultV2Dto and returned; a
                        // null object throws as in the other methods.
                        if (status_ == "200")
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DeploymentValidationResultV2Dto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == "404")
                        {
                            // A 404 body is read as ProblemDetails, but it ends in an exception
                            // either way. A null object gives the 'Response was null' message;
                            // otherwise the generic server-side error message is thrown. The
                            // parsed details are not placed in that exception.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new global::System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // Statuses other than 200 and 404 report the raw body text instead of
                            // attempting to deserialize it.
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse)
                        {
                            response_.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (disposeClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Get deployment details with solution validation information
        /// </summary>
        /// <returns>Success</returns>
        /// <exception cref="global::System.Exception">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<DeploymentItemDto> Deployments_GetByKey2Async(global::System.Guid deploymentKey, global::System.Threading.CancellationToken cancellationToken = default)
        {
            var httpClient = _httpClient;
            var disposeClient = false;
            try
            {
                using (var request = new global::System.Net.Http.HttpRequestMessage())
                {
                    request.Method = new global::System.Net.Http.HttpMethod("GET");
                    request.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    // The path is just 'api/v2/deployments/{escaped deploymentKey}' with no
                    // suffix. Deployments_Delete2Async sends a DELETE to the same path.
                    urlBuilder_.Append("api/v2/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));

                    var url_ = urlBuilder_.ToString();
                    request.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    // A GET with only Accept set; nothing is serialized for this request.
                    var response_ = await httpClient.SendAsync(request, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse = true;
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

                        var status_ = ((int)response_.StatusCode).ToString();
                        // On 200 the body becomes a DeploymentItemDto, the same type
                        // Deployments_Post2Async returns for a created deployment.
                        if (status_ == "200")
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DeploymentItemDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == "404")
                        {
                            // As in the validation call, a 404 always throws. Only the message
                            // differs, depending on whether the body produced a non-null
                            // ProblemDetails.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new global::System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // Any status other than 200 or 404, such as 401 or 500, is reported
                            // with its body text in the message.
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse)
                        {
                            response_.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (disposeClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Delete deployment solution
        /// </summary>
        /// <returns>Success</returns>
        /// <exception cref="global::System.Exception">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task Deployments_Delete2Async(global::System.Guid deploymentKey, global::System.Threading.CancellationToken cancellationToken = default)
        {
            var httpClient = _httpClient;
            var disposeClient = false;
            try
            {
                using (var request = new global::System.Net.Http.HttpRequestMessage())
                {
                    // No Accept header is added, since success carries no body to negotiate.
                    request.Method = new global::System.Net.Http.HttpMethod("DELETE");
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/v2/deployments/");
                    // The deployment key is escaped and formatted as in the GET by key, so both
                    // calls address the same resource path.
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));

                    var url_ = urlBuilder_.ToString();
                    request.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await httpClient.SendAsync(request, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse = true;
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

                        var status_ = ((int)response_.StatusCode).ToString();
                        // Only 204 No Content counts as success, and the body is never read on
                        // that path. A 200, even an empty one, is reported as an invalid status
                        // and throws.
                        if (status_ == "204")
                        {
                            // Returning inside the try still runs the finally, so the response is
                            // disposed before the task completes.
                            return;
                        }
                        else
                        {
                            // A failed delete includes the server's body text in the exception,
                            // the same as the other methods.
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse)
                        {
                            response_.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (disposeClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets the status of a deployment instance.
        /// </summary>
        /// <param name="instanceId">The unique identifier of the deployment instance to check status for.</param>
        /// <returns>Instance status retrieved successfully</returns>
        /// <exception cref="global::System.Exception">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<DeploymentRunStatus> Deployments_GetDeploymentInstanceStatus2Async(string instanceId, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // instanceId is a free-form string rather than a Guid, so it needs its own null guard.
            // An empty string is not rejected here.
            if (instanceId == null)
                throw new global::System.ArgumentNullException("instanceId");

            var httpClient = _httpClient;
            var disposeClient = false;
            try
            {
                using (var request = new global::System.Net.Http.HttpRequestMessage())
                {
                    request.Method = new global::System.Net.Http.HttpMethod("GET");
                    // The v2 status endpoint, like the other deployment calls, sends no tenant
                    // header.
                    request.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/v2/deployments/");
                    // Uri.EscapeDataString turns reserved characters into percent escapes, for
                    // example '/' becomes %2F. An id containing slashes therefore stays one path
                    // segment before '/status' instead of adding extra segments.
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(instanceId, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/status");

                    var url_ = urlBuilder_.ToString();
                    request.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await httpClient.SendAsync(request, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse = true;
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

                        var status_ = ((int)response_.StatusCode).ToString();
                        // On 200 the body is deserialized as DeploymentRunStatus and returned; a
                        // null object throws.
                        if (status_ == "200")
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DeploymentRunStatus>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == "404")
                        {
                            // An unknown instance id producing 404 always throws, and the
                            // ProblemDetails read here does not reach the caller.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new global::System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // Other failure statuses report the body text with the status code in
                            // the message.
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse)
                        {
                            response_.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (disposeClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Deploy a new solution
        /// </summary>
        /// <param name="request">Deployment details</param>
        /// <returns>Solution deployed successfully</returns>
        /// <exception cref="global::System.Exception">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<DeploymentItemDto> Deployments_Post2Async(DeploymentRequest request, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // Guards against a null DTO before anything is serialized or sent.
            if (request == null)
                throw new global::System.ArgumentNullException("request");

            var httpClient = _httpClient;
            var disposeClient = false;
            try
            {
                // request_ is the HTTP envelope; request is the DeploymentRequest being posted.
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The deployment details are serialized to UTF-8 JSON bytes through
                    // _jsonSerializer. The content type has to be set on the next line because
                    // ByteArrayContent does not set one.
                    var content_ = new global::System.Net.Http.ByteArrayContent(_jsonSerializer.SerializeToUtf8Bytes<DeploymentRequest>(request));
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));

                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    // Creation posts to the collection path 'api/v2/deployments' with no key; the
                    // new deployment's data comes back in the response body.
                    urlBuilder_.Append("api/v2/deployments");

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    var response_ = await httpClient.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse = true;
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

                        var status_ = ((int)response_.StatusCode).ToString();
                        // Success is 201 Created only, so a server answering 200 makes this call
                        // throw. The 201 body is deserialized as DeploymentItemDto and must not be
                        // null.
                        if (status_ == "201")
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DeploymentItemDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new global::System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            // Any other status, including validation failures the server reports
                            // for the posted details, becomes an exception carrying the raw body
                            // text.
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new global::System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseText_ + "'");
                        }
                    }
                    finally
                    {
                        if (disposeResponse)
                        {
                            response_.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (disposeClient)
                {
                    httpClient.Dispose();
                }
            }
        }

    }

}

#pragma warning restore 1591
#pragma warning restore 1573
#pragma warning restore 472
#pragma warning restore 114
#pragma warning restore 108
