using System.Threading.Tasks;

namespace UiPath.DU.Shared.DuAppClient;

/// <summary>
/// Client of the document-understanding service.
/// </summary>
internal interface IDuAppClient
{
    /// <summary>
    /// The tenant's API key for the recognition engines.
    /// </summary>
    Task<string> GetApiKey();
}
