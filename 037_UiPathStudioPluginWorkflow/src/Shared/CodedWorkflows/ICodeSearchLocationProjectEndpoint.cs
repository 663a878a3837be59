using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;

/// <summary>
/// The project process's searches in the code files: the symbols that the shell's search finds, the code
/// references of objects, the definitions at a place and the quick fixes cached for it.
/// </summary>
public interface ICodeSearchLocationProjectEndpoint
{
    Task<JsonValue<SearchResult[]>> GetSearchResults(JsonValue<SearchParameters> searchParameters, CancellationToken token);

    Task<IDictionary<string, IEnumerable<FindReferenceCodeSearchResult>>> FindObjectReferences(HashSet<string> references);

    Task<IEnumerable<string>> FindDefinitions(string filePath, int line, int column);

    Task<IEnumerable<string>> GetCachedQuickFixes(string documentPath, int line, int column);
}
