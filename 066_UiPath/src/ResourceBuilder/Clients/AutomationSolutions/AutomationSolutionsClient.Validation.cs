/*
 * Wraps REST endpoints for solution deployments and for debugging a solution, each as an async
 * method that builds one HTTP request, sends it through the shared _httpClient and turns the reply
 * into a typed result or an exception. Every method follows the same path: optional headers, a
 * relative URL made of escaped path segments plus optional query pairs, then SendAsync, a merged
 * header dictionary, and a branch on the numeric status code. Success bodies are read by
 * ReadObjectResponseAsync into a DTO, and a null DTO counts as failure. Documented error codes and
 * unknown codes all end in a plain System.Exception. The methods share no state beyond the HTTP
 * client and the helper methods.
 */
namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
    using System = global::System;
    
    public partial class AutomationSolutionsClient : JsonSerializerClientBase, IAutomationSolutionsClient
    {
        /// <returns>Accepted</returns>
        public virtual async global::System.Threading.Tasks.Task<DeploymentValidationResultDto> Deployments_ValidateAsync(global::System.Guid deploymentKey, SolutionDeploymentAction? deploymentAction = null, string x_uipath_as_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // The client is borrowed from the instance field and disposeClient_ is never set to
            // true here, so the outer finally leaves the shared client open for later calls.
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                // The request message is disposed when this block exits, which happens only after
                // the response has been fully handled inside it.
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The version header is added only when a value is given.
                    // TryAddWithoutValidation skips header-format parsing, and its boolean result
                    // is ignored, so a rejected value is dropped silently.
                    if (x_uipath_as_version != null)
                    request_.Headers.TryAddWithoutValidation("x-uipath-as-version", ConvertToString(x_uipath_as_version, global::System.Globalization.CultureInfo.InvariantCulture));
                    // POST goes out with an empty body tagged application/json; every input to
                    // this endpoint travels in the path or the query string.
                    request_.Content = new global::System.Net.Http.StringContent(string.Empty, global::System.Text.Encoding.UTF8, "application/json");
                    
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    // Asks for JSON, which is the only body shape the status branches below try to
                    // deserialize.
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    // Builds a relative path; the deployment key is converted with invariant
                    // culture and then escaped so it is safe as a single path segment.
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/validate");
                    // A '?' is always appended, and each query pair ends with '&', so one trailing
                    // character always has to be trimmed later.
                    urlBuilder_.Append('?');
                    // The deploymentAction query pair is written only when a value is supplied, so
                    // a null argument leaves the server to apply its own default.
                    if (deploymentAction != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("deploymentAction")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentAction, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // Drops the last character. With no action the URL goes from ".../validate?"
                    // to ".../validate"; with an action it goes from "...?deploymentAction=X&" to
                    // "...?deploymentAction=X".
                    urlBuilder_.Length--;
                    
                    var url_ = urlBuilder_.ToString();
                    // RelativeOrAbsolute accepts the relative path; HttpClient then resolves it
                    // against its BaseAddress, and fails if no base address is set.
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);
                    
                    // ResponseHeadersRead makes SendAsync complete as soon as the headers arrive,
                    // so the body is still unread and the response must stay undisposed until the
                    // branches below finish with it.
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    // Always true in this method, so the finally below always disposes the
                    // response, including when a branch throws.
                    var disposeResponse_ = true;
                    try
                    {
                        // Collects response and content headers into one dictionary for
                        // ReadObjectResponseAsync; a content header with the same key as a
                        // response header overwrites it. Keys are compared case-sensitively.
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }
                        
                        // The enum is cast to int so that status codes without a named
                        // HttpStatusCode member can still be matched.
                        var status_ = (int)response_.StatusCode;
                        // Validation succeeds only on 202; a 200 from this endpoint would fall
                        // through to the invalid-status branch.
                        if (status_ == 202)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DeploymentValidationResultDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            // An empty or "null" JSON body that deserializes to nothing is treated
                            // as an error rather than returned to the caller.
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 404)
                        {
                            // On 404 the body is read as ProblemDetails, but the exception thrown
                            // afterwards does not carry that object or its text.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        if (status_ == 409)
                        {
                            // A 409 is handled like the 404: the ProblemDetails body must be
                            // present, and then a generic exception is thrown.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // Any other status throws with the raw body text included in the
                            // message; when there is no content, the text is empty.
                            var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseData_ + "'");
                        }
                    }
                    finally
                    {
                        // Disposing the response also releases its content stream, which was left
                        // open because of ResponseHeadersRead.
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                // Never taken, because disposeClient_ stays false.
                if (disposeClient_)
                    client_.Dispose();
            }
        }
    
        /// <returns>Success</returns>
        public virtual async global::System.Threading.Tasks.Task<PageInfoDtoOfDeploymentHistoryItemDto> Deployments_GetDeploymentHistoryAsync(global::System.Guid deploymentKey, int? skip = null, int? take = null, string x_uipath_as_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // Same client handling as the validation call: the shared client is never disposed by
            // this method.
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The version header is optional, as in the other deployment calls.
                    if (x_uipath_as_version != null)
                    request_.Headers.TryAddWithoutValidation("x-uipath-as-version", ConvertToString(x_uipath_as_version, global::System.Globalization.CultureInfo.InvariantCulture));
                    // GET sends no content, so unlike the POST and PATCH calls no empty JSON body
                    // is attached.
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    // The path is api/deployments/{escaped key}/history, and the query string
                    // carries the paging values.
                    urlBuilder_.Append("api/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/history");
                    urlBuilder_.Append('?');
                    // skip and take are each optional and independent. With only take set the URL
                    // ends "?take=…", and with neither set the '?' is trimmed away.
                    if (skip != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("skip")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(skip, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (take != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("take")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(take, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // Removes the trailing '&' after the last pair, or the bare '?' when both
                    // paging values are null.
                    urlBuilder_.Length--;
                    
                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);
                    
                    // The cancellation token covers the send and the header phase; body reads
                    // further down receive the same token through ReadObjectResponseAsync.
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
                        // 200 is the only success code here and yields the paged history DTO.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<PageInfoDtoOfDeploymentHistoryItemDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 404)
                        {
                            // A 404 requires a ProblemDetails body before the generic server error
                            // is thrown; a missing body produces the "Response was null" message
                            // instead.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // Unlisted codes, 409 among them, surface with the body text embedded
                            // in the exception message.
                            var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseData_ + "'");
                        }
                    }
                    finally
                    {
                        // The response is always disposed here, whichever branch returned or
                        // threw.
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
    
        /// <returns>Success</returns>
        public virtual async global::System.Threading.Tasks.Task<DeploymentResourceConflictResolveDto> Deployments_SetDeploymentResourceConflictActionAsync(global::System.Guid deploymentKey, string resourceKey, DeploymentResourceValidationAction? action = null, string x_uipath_as_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // resourceKey is validated before any request object is created, so a null key fails
            // without touching the network. The deployment key is a Guid value and needs no check.
            if (resourceKey == null)
                throw new System.ArgumentNullException("resourceKey");
            
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_uipath_as_version != null)
                    request_.Headers.TryAddWithoutValidation("x-uipath-as-version", ConvertToString(x_uipath_as_version, global::System.Globalization.CultureInfo.InvariantCulture));
                    // PATCH also sends an empty JSON body; the chosen action travels only in the
                    // query string.
                    request_.Content = new global::System.Net.Http.StringContent(string.Empty, global::System.Text.Encoding.UTF8, "application/json");
                    
                    // The HTTP method is built from a string, which gives PATCH on frameworks that
                    // lack an HttpMethod.Patch property.
                    request_.Method = new global::System.Net.Http.HttpMethod("PATCH");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/resources/");
                    // The resource key is escaped as one path segment, so a key like "a/b" becomes
                    // "a%2Fb" and cannot split the route.
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(resourceKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/conflict-action");
                    urlBuilder_.Append('?');
                    // When action is null no query pair is written, and the trimming step below
                    // reduces the URL to ".../conflict-action".
                    if (action != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("action")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(action, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // Removes the final '&' or the bare '?', exactly as in the other URL builders.
                    urlBuilder_.Length--;
                    
                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);
                    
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
                        // Only 200 is handled explicitly; every other status, 404 included, goes
                        // to the generic branch below.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DeploymentResourceConflictResolveDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            // Because no error codes are mapped for this call, the server's error
                            // body is visible only through this message text.
                            var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseData_ + "'");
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
    
        /// <returns>Success</returns>
        public virtual async global::System.Threading.Tasks.Task<DeploymentEntitiesDto> Deployments_GetEntitiesAsync(global::System.Guid deploymentKey, global::System.Guid? folderKey = null, string x_uipath_as_version = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // Client setup and the version header work as in the other deployment methods.
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    if (x_uipath_as_version != null)
                    request_.Headers.TryAddWithoutValidation("x-uipath-as-version", ConvertToString(x_uipath_as_version, global::System.Globalization.CultureInfo.InvariantCulture));
                    // GET with no request body; the folder filter travels in the query string.
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    urlBuilder_.Append("api/deployments/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(deploymentKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/entities");
                    urlBuilder_.Append('?');
                    // folderKey is a nullable Guid and is sent only when it has a value, so the
                    // server chooses the scope when it is absent.
                    if (folderKey != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("folderKey")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(folderKey, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // For a call without folderKey the URL ends at "/entities", because the '?' is
                    // the character removed.
                    urlBuilder_.Length--;
                    
                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);
                    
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
                        // A 200 with a non-null DeploymentEntitiesDto is the only path that
                        // returns a value.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DeploymentEntitiesDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 404)
                        {
                            // 404 carries ProblemDetails, which is checked for presence and then
                            // replaced by a generic exception.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // Any other status includes the raw response text in the exception for
                            // diagnosis.
                            var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseData_ + "'");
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
    
        /// <returns>Success</returns>
        public virtual async global::System.Threading.Tasks.Task<DebugProjectResult> SolutionProjects_DebugSolutionAsync(global::System.Guid tenantKey, global::System.Guid solutionKey, global::System.Guid? installationFolderKey = null, string solutionRootFolderName = null, string debugSessionId = null, global::System.Guid? packageVersionKey = null, bool? forceProvisioning = null, FileParameter resourcesConfiguration = null, FileParameter userDebugOverwrites = null, global::System.Threading.CancellationToken cancellationToken = default)
        {
            // This debug call hits a versioned route (api/v1) and sends no version header; it has
            // no x_uipath_as_version parameter at all.
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The tenant is identified only by this header, converted with invariant
                    // culture; it never appears in the URL.
                    request_.Headers.TryAddWithoutValidation("X-UIPATH-TenantId", ConvertToString(tenantKey, global::System.Globalization.CultureInfo.InvariantCulture));
                    
                    // A fresh GUID serves as the multipart boundary, so it is very unlikely to
                    // appear inside the uploaded file data.
                    var boundary_ = global::System.Guid.NewGuid().ToString();
                    var content_ = new global::System.Net.Http.MultipartFormDataContent(boundary_);
#pragma warning disable 8602
                    // The nullable-dereference warning is silenced around this access, and the
                    // default Content-Type written by MultipartFormDataContent is removed so it
                    // can be replaced.
                    content_.Headers.Remove("Content-Type");
#pragma warning restore 8602
                    // The header is rewritten with the boundary unquoted; the default value quotes
                    // it, and this form carries the same GUID in plain text.
                    content_.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary_);
                    // resourcesConfiguration is required even though its parameter defaults to
                    // null; a null value throws here, before the request is sent.
                    if (resourcesConfiguration == null)
                        throw new System.ArgumentNullException("resourcesConfiguration");
                    else
                    {
                        // The file's Data stream is wrapped, not copied, so it must stay open and
                        // readable until SendAsync has written the body.
                        var content_resourcesConfiguration = new global::System.Net.Http.StreamContent(resourcesConfiguration.Data);
                        // The part's content type is set only when the caller supplied a non-empty
                        // one; otherwise the part goes out without a Content-Type of its own.
                        if (!string.IsNullOrEmpty(resourcesConfiguration.ContentType))
                            content_resourcesConfiguration.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse(resourcesConfiguration.ContentType);
                        // The form field is always named "resourcesConfiguration"; the file name
                        // falls back to that same string when FileName is null.
                        content_.Add(content_resourcesConfiguration, "resourcesConfiguration", resourcesConfiguration.FileName ?? "resourcesConfiguration");
                    }
                    // userDebugOverwrites is optional; when null, the multipart body holds only
                    // the resources configuration part.
                    if (userDebugOverwrites != null)
                    {
                        var content_userDebugOverwrites = new global::System.Net.Http.StreamContent(userDebugOverwrites.Data);
                        if (!string.IsNullOrEmpty(userDebugOverwrites.ContentType))
                            content_userDebugOverwrites.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse(userDebugOverwrites.ContentType);
                        content_.Add(content_userDebugOverwrites, "userDebugOverwrites", userDebugOverwrites.FileName ?? "userDebugOverwrites");
                    }
                    // The multipart content becomes the request body and is disposed along with
                    // request_ when the using block ends.
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    // The solution key goes in the path; installation, folder, session, package
                    // and provisioning options are all optional query pairs.
                    urlBuilder_.Append("api/v1/solutions/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(solutionKey, global::System.Globalization.CultureInfo.InvariantCulture)));
                    urlBuilder_.Append("/debug");
                    urlBuilder_.Append('?');
                    // Each optional value is added only when non-null, and every pair ends with
                    // '&' so that one trailing character can be trimmed below.
                    if (installationFolderKey != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("installationFolderKey")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(installationFolderKey, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (solutionRootFolderName != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("solutionRootFolderName")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(solutionRootFolderName, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (debugSessionId != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("debugSessionId")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(debugSessionId, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (packageVersionKey != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("packageVersionKey")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(packageVersionKey, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (forceProvisioning != null)
                    {
                        // forceProvisioning is converted by ConvertToString with invariant culture
                        // before escaping, like the other query values.
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("forceProvisioning")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(forceProvisioning, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    // With no optional values the URL becomes "api/v1/solutions/{key}/debug";
                    // otherwise the '&' after the last pair is removed.
                    urlBuilder_.Length--;
                    
                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);
                    
                    // The upload is written while sending; with ResponseHeadersRead the call
                    // returns once the reply headers arrive.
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
                        // Both 200 and 202 count as success and return the same DebugProjectResult
                        // type, so callers cannot tell the two codes apart from the return value.
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<DebugProjectResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 202)
                        {
                            // The 202 branch reads and checks the body in the same way as the 200
                            // branch.
                            var objectResponse_ = await ReadObjectResponseAsync<DebugProjectResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 400)
                        {
                            // A 400 reply must contain ProblemDetails, after which a generic
                            // server error exception is thrown without its content.
                            var objectResponse_ = await ReadObjectResponseAsync<ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new System.Exception("Response was null, but status code was '" + status_ + "' which was not expected.");
                            }
                            throw new System.Exception("A server side error occurred.");
                        }
                        else
                        {
                            // Every other status, 404 and 409 included, throws with the raw
                            // response text in the message.
                            var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new System.Exception("Operation returned invalid status code '" + status_ + "'. Inner message: '" + responseData_ + "'");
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
                // The shared client is left open here too, because disposeClient_ is never set to
                // true.
                if (disposeClient_)
                    client_.Dispose();
            }
        }
    }

}
