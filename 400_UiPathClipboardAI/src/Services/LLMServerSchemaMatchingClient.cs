using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// The client of the language-model schema matching server that the registry makes. No code of this program calls
/// it yet, so it has no members beyond what it is made from: the program's HTTP clients and its persistence.
/// </summary>
internal interface IServerSchemaMatchingClient
{
}

/// <inheritdoc cref="IServerSchemaMatchingClient"/>
internal class LLMServerSchemaMatchingClient : IServerSchemaMatchingClient
{
    public LLMServerSchemaMatchingClient(IHttpClientFactory httpClientFactory, IPersistenceService persistenceService)
    {
    }
}
