using System.Net.Http.Headers;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// A client whose default request headers can be changed after it was made.
/// </summary>
internal interface IHttpClientDefaultHeaders
{
    HttpRequestHeaders DefaultRequestHeaders { get; }
}
