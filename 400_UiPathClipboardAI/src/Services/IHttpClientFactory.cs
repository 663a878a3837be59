using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Makes the program's HTTP clients from their options: Get hands out one shared client per kind of options,
/// CreateTransient a new client that its caller disposes.
/// </summary>
internal interface IHttpClientFactory
{
    IHttpClient Get(HttpClientOptions options);

    IHttpClient CreateTransient(HttpClientOptions options);
}
