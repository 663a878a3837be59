/*
 * Extension methods that turn a failed HTTP response into an HttpClientApiException carrying its
 * status and, optionally, its body, and that tell whether an exception means a rejected login or
 * permission.
 */
namespace UiPath.TestManagementHub.Common.ApiClients;

using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using System.Linq;

public static class ExtensionsMethods
{
    /// <summary>
    /// Returns at once on success; otherwise EnsureSuccessStatusCode raises the
    /// HttpRequestException that becomes the inner exception.
    /// </summary>
    public static async Task EnsureSuccessStatusCodesAsync(this HttpResponseMessage httpResponseMessage, bool captureResponseContent = true)
    {
        if (httpResponseMessage.IsSuccessStatusCode) return;

        try
        {
            httpResponseMessage.EnsureSuccessStatusCode();
        }
        catch (HttpRequestException exception)
        {
            string responseContent = null;
            if (captureResponseContent)
            {
                responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
            }
            // The body is read before the content is disposed; with captureResponseContent false
            // it stays null, yet the content is still disposed.
            httpResponseMessage.Content?.Dispose();

            throw new HttpClientApiException($"The call to {httpResponseMessage.RequestMessage.RequestUri} " +
                                             $"failed with status {httpResponseMessage.StatusCode}", httpResponseMessage.StatusCode, exception, responseContent);
        }
    }

    /// <summary>
    /// True for UnauthorizedAccessException or an HttpClientApiException with status 401 or 403; a
    /// 404 wrapper gives false.
    /// </summary>
    public static bool IsAuthenticationException(this Exception ex)
    {
        var authExceptions = new HttpStatusCode[] { HttpStatusCode.Forbidden, HttpStatusCode.Unauthorized };

        return ex is UnauthorizedAccessException ||
               ex is HttpClientApiException httpClientApiException && authExceptions.Contains(httpClientApiException.StatusCode);
    }
}
