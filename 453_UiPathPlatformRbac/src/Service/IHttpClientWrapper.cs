/*
 * Internal abstraction whose get and post calls return a typed T, over an HttpClient passed to
 * Initialize.
 */
namespace UiPath.Platform.Rbac.Service;
using System.Net.Http;
using System.Threading.Tasks;


internal interface IHttpClientWrapper
{
    void Initialize(HttpClient client);
    Task<T> GetAsync<T>(string requestUri);
    Task<T> PostAsync<T>(string requestUri, object content);
}
