using System.Collections;
using System.Globalization;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Clients;

/// <summary>
/// What the generated service clients share: value formatting for paths, queries and headers,
/// reading a typed body, and one request/response round trip for the compact members.
/// </summary>
public static class GeneratedClientSupport
{
    /// <summary>
    /// Enums go by their EnumMember name, booleans in lower case, byte arrays in base64 and
    /// sequences as comma-separated values; anything else by the given culture.
    /// </summary>
    public static string ConvertToString(object value, CultureInfo cultureInfo)
    {
        switch (value)
        {
            case null:
                return "";
            case Enum:
                var name = Enum.GetName(value.GetType(), value);
                var field = name == null ? null : value.GetType().GetField(name);
                return field?.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? name ?? Convert.ToString(value, cultureInfo);
            case bool flag:
                return flag ? "true" : "false";
            case byte[] bytes:
                return Convert.ToBase64String(bytes);
            case string text:
                return text;
            case IEnumerable items:
                return string.Join(",", items.Cast<object>().Select(item => ConvertToString(item, cultureInfo)));
            default:
                return Convert.ToString(value, cultureInfo) ?? "";
        }
    }

    public static async Task<ObjectResponseResult<T>> ReadObjectResponseAsync<T>(IJsonSerializer serializer, HttpResponseMessage response, CancellationToken cancellationToken)
    {
        if (response?.Content == null)
        {
            return new ObjectResponseResult<T>(default, string.Empty);
        }

        var responseText = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return new ObjectResponseResult<T>(serializer.Deserialize<T>(responseText), responseText);
        }
        catch (JsonException exception)
        {
            throw new Exception("Could not deserialize the response body string as " + typeof(T).FullName + ".", exception);
        }
    }

    /// <summary>
    /// Joins a relative path and the query pairs whose value is set; a sequence repeats its name.
    /// </summary>
    public static string Url(string path, params (string Name, object Value)[] query)
    {
        var builder = new StringBuilder(path);
        var separator = '?';
        foreach (var (name, value) in query)
        {
            var values = value is IEnumerable items and not string ? items.Cast<object>() : [value];
            foreach (var item in values.Where(item => item != null))
            {
                builder.Append(separator).Append(Uri.EscapeDataString(name)).Append('=')
                    .Append(Uri.EscapeDataString(ConvertToString(item, CultureInfo.InvariantCulture)));
                separator = '&';
            }
        }

        return builder.ToString();
    }

    public static string Path(object value) => Uri.EscapeDataString(ConvertToString(value, CultureInfo.InvariantCulture));

    /// <summary>
    /// Sends one request: headers whose value is set, a stream or a JSON body. A 2xx answer gives
    /// the body as T (a FileResponse keeps the response open), 204 gives default; any other status
    /// throws with the body text.
    /// </summary>
    public static async Task<T> SendAsync<T>(HttpClient client, IJsonSerializer serializer, string method, string url,
        object body, IEnumerable<(string Name, object Value)> headers, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(new HttpMethod(method), new Uri(url, UriKind.RelativeOrAbsolute));
        foreach (var (name, value) in headers ?? [])
        {
            if (value != null)
            {
                request.Headers.TryAddWithoutValidation(name, ConvertToString(value, CultureInfo.InvariantCulture));
            }
        }

        if (body is Stream stream)
        {
            request.Content = new StreamContent(stream);
            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
        }
        else if (body != null)
        {
            request.Content = new StringContent(serializer.Serialize(body), Encoding.UTF8, "application/json");
        }

        request.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));
        var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        var status = (int)response.StatusCode;
        if (typeof(T) == typeof(FileResponse) && status is 200 or 206)
        {
            var responseHeaders = response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key, h => h.Value);
            return (T)(object)new FileResponse(status, responseHeaders, await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false), null, response);
        }

        using (response)
        {
            if (status == 204)
            {
                return default;
            }

            if (status is >= 200 and < 300)
            {
                return (await ReadObjectResponseAsync<T>(serializer, response, cancellationToken).ConfigureAwait(false)).Object;
            }

            var responseText = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            throw new Exception("Operation returned invalid status code '" + status + "'. Inner message: '" + responseText + "'");
        }
    }
}

public readonly struct ObjectResponseResult<T>
{
    public ObjectResponseResult(T responseObject, string responseText)
    {
        Object = responseObject;
        Text = responseText;
    }

    public T Object { get; }

    public string Text { get; }
}

/// <summary>
/// A body that the clients keep as it came: every JSON member lands in AdditionalProperties.
/// </summary>
public abstract class JsonModelBase
{
    [JsonExtensionData]
    public IDictionary<string, object> AdditionalProperties { get; set; } = new Dictionary<string, object>();
}

/// <summary>
/// The error body of the services (RFC 7807).
/// </summary>
public class ProblemDetails : JsonModelBase
{
    [JsonPropertyName("type")]
    public string Type { get; set; }

    [JsonPropertyName("title")]
    public string Title { get; set; }

    [JsonPropertyName("status")]
    public int? Status { get; set; }

    [JsonPropertyName("detail")]
    public string Detail { get; set; }

    [JsonPropertyName("instance")]
    public string Instance { get; set; }
}

public class FileParameter
{
    public FileParameter(Stream data, string fileName = null, string contentType = null)
    {
        Data = data;
        FileName = fileName;
        ContentType = contentType;
    }

    public Stream Data { get; }

    public string FileName { get; }

    public string ContentType { get; }
}

/// <summary>
/// A file answer: its stream stays readable until this is disposed, which also disposes the
/// response and the client that it names.
/// </summary>
public class FileResponse : IDisposable
{
    private readonly IDisposable _client;
    private readonly IDisposable _response;

    public FileResponse(int statusCode, IReadOnlyDictionary<string, IEnumerable<string>> headers, Stream stream, IDisposable client, IDisposable response)
    {
        StatusCode = statusCode;
        Headers = headers;
        Stream = stream;
        _client = client;
        _response = response;
    }

    public int StatusCode { get; }

    public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; }

    public Stream Stream { get; }

    public bool IsPartial => StatusCode == 206;

    public void Dispose()
    {
        Stream.Dispose();
        _response?.Dispose();
        _client?.Dispose();
    }
}
