using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;

/// <summary>
/// The project process's search location over the code files: the symbols that match the shell's search.
/// </summary>
public interface ICodeSearchLocationProjectEndpoint
{
    Task<JsonValue<SearchResult[]>> GetSearchResults(JsonValue<SearchParameters> searchParameters, CancellationToken token);
}
