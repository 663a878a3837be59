/*
 * Sends every identity server call through one RestSharp client. The three short overloads fill
 * the missing body or parameter list with null and forward to the full overload. The full overload
 * builds and executes the request, then either returns the typed data or throws. It checks
 * cancellation first, then transport errors, then incomplete responses, then the status code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;

namespace UiPath.TestManager.Provisioner.IdentityServer.Api;

public class IdentityServerRequestHandler
{
    private readonly IRestClient _restClient;
        
    public IdentityServerRequestHandler(IRestClient restClient)
    {
        _restClient = restClient;
    }

    public async Task<T> GetResponse<T>(string url, Method method,CancellationToken cancellationToken)
    {
        return await GetResponse<T>(url, method, null, null, cancellationToken);
    }
        
    public async Task<T> GetResponse<T>(string url, Method method, List<Parameter> parameters, CancellationToken cancellationToken)
    {
        return await GetResponse<T>(url, method, null, parameters, cancellationToken);
    }
        
    public async Task<T> GetResponse<T>(string url, Method method, object body, CancellationToken cancellationToken)
    {
        return await GetResponse<T>(url, method, body, null, cancellationToken);
    }
        
    public async Task<T> GetResponse<T>(string url, Method method, object body, List<Parameter> parameters, CancellationToken cancellationToken)
    {
        // A null body sends no JSON, and a null or empty parameter list adds nothing.
        var request = new RestRequest(url, method);
        if (body != null)
        {
            request.AddJsonBody(body);
        }
        if (parameters != null && parameters.Count > 0)
        {
            parameters.ForEach(param => request.AddParameter(param));
        }
        var response = await _restClient.ExecuteAsync<T>(request, cancellationToken);
        // Checked after the call, so a cancelled request ends in OperationCanceledException before
        // any response checks run.
        cancellationToken.ThrowIfCancellationRequested();
            
        if (response.ErrorException != null)
        {
            throw new HttpException(response.ErrorMessage, response.ErrorException);
        }
            
        // Reached when no exception was captured but the request still did not complete. The
        // status name becomes the message.
        if (response.ResponseStatus != ResponseStatus.Completed)
        {
            throw new HttpException(response.ResponseStatus.ToString());
        }

        switch (response.StatusCode)
        {
            case HttpStatusCode.OK:
            case HttpStatusCode.Created:
            case HttpStatusCode.NoContent:
                return response.Data;
            // A 401 throws UnauthorizedAccessException without reading the response body.
            case HttpStatusCode.Unauthorized: throw new System.UnauthorizedAccessException();
        }
            
        // For other statuses, e.g. 404 with a JSON body, the handler tries to parse an
        // HttpErrorMessage. A parse failure is only traced and leaves error null.
        HttpErrorMessage error = null;
        try
        {
            // sometimes the Status Code outside the 200 interval is returned with the message in the RawContent
            error = JsonConvert.DeserializeObject<HttpErrorMessage>(response.Content);
        }
        catch (Exception ex)
        {
            Trace.TraceError($"{nameof(GetResponse)} exception: {ex}");
        }
            
        if (error != null)
        {
            throw new HttpException(error, response.StatusCode);
        }
        // Reached when the body was empty or unparseable. The message ends with the status name,
        // e.g. ":NotFound".
        throw new HttpException($"{LocalizationResources.strings.UnknownStatus}:{response.StatusCode}");
    }
}
