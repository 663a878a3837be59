/*
 * Answers code search, reference, definition and quick-fix queries with empty results, so each
 * query completes with nothing found.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    internal class CodeSearchLocationProjectEndpoint : ICodeSearchLocationProjectEndpoint
    {
        /// <summary>
        /// searchParameters and token are not read, so cancelling has no effect; the JsonValue is
        /// built with its parameterless constructor and wraps no explicit results.
        /// </summary>
        public Task<UiPath.Shared.JsonValue<SearchResult[]>> GetSearchResults(UiPath.Shared.JsonValue<SearchParameters> searchParameters, CancellationToken token)
        {
            return Task.FromResult(new UiPath.Shared.JsonValue<SearchResult[]>());
        }

        /// <summary>
        /// Marked async with no await, so the empty dictionary comes back in an already-completed
        /// task; the references set is not read.
        /// </summary>
        public async Task<IDictionary<string, IEnumerable<FindReferenceCodeSearchResult>>> FindObjectReferences(HashSet<string> references)
        {
            return new Dictionary<string, IEnumerable<FindReferenceCodeSearchResult>>();
        }

        public Task<IEnumerable<string>> FindDefinitions(string filePath, int line, int column)
        {
            return Task.FromResult(Enumerable.Empty<string>());
        }

        /// <summary>
        /// Same pattern as FindObjectReferences: an async method with no await whose empty sequence
        /// arrives in a completed task.
        /// </summary>
        public async Task<IEnumerable<string>> GetCachedQuickFixes(string documentPath, int line, int column)
        {
            return Enumerable.Empty<string>();
        }
    }
}
