/*
 * JSON helpers for HTTP calls: Deserialize reads a response body as a stream straight into a type,
 * and CreateJsonHttpContent builds a UTF-8 application/json request body. Both share one
 * serializer configuration, which writes dates as ISO in UTC and omits null members.
 * WithCertificateValidation adjusts a handler's server certificate check and returns the same
 * handler for chaining.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Extensions;

public static class HttpClientExtensions
{
    private static readonly JsonSerializerSettings DefaultSerializerSettings = new JsonSerializerSettings
    {
        DateTimeZoneHandling = DateTimeZoneHandling.Utc, DateFormatHandling = DateFormatHandling.IsoDateFormat, NullValueHandling = NullValueHandling.Ignore
    };

    private static readonly JsonSerializer DefaultSerializer = JsonSerializer.CreateDefault(DefaultSerializerSettings);
    /// <summary>
    /// Streams the content through a JsonTextReader instead of reading it into a string first. With
    /// no serializer given, it uses the shared default built from DefaultSerializerSettings.
    /// </summary>
    public static async Task<T> Deserialize<T>(this HttpResponseMessage response, JsonSerializer serializer = null)
    {
        await using Stream stream = await response.Content.ReadAsStreamAsync();

        using StreamReader sr = new StreamReader(stream);
        using JsonTextReader jsonTextReader = new JsonTextReader(sr);

        return (serializer ?? DefaultSerializer).Deserialize<T>(jsonTextReader);
    }

    public static HttpContent CreateJsonHttpContent(object content)
    {
        var stringContent = JsonConvert.SerializeObject(content, DefaultSerializerSettings);

        return new StringContent(stringContent, Encoding.UTF8, "application/json");
    }

    /// <summary>
    /// When disabled is true, the callback returns true for every certificate, so any server
    /// certificate is accepted. When false, the handler is returned untouched.
    /// </summary>
    public static HttpClientHandler WithCertificateValidation(this HttpClientHandler clientHandler, bool disabled = false)
    {
        if (disabled)
        {
            clientHandler.ServerCertificateCustomValidationCallback =
                (message, cert, chain, errors) => disabled;
        }

        return clientHandler;
    }
}
