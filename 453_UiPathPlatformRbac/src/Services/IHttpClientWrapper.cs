/*
 * Wraps an HttpClient for GET and POST calls that return typed results.
 */
namespace UiPath.Platform.Rbac.Services;
internal interface IHttpClientWrapper
{
    void Initialize(HttpClient client);
    Task<T> GetAsync<T>(string requestUri);
    Task<T> PostAsync<T>(string requestUri, object content);
}
