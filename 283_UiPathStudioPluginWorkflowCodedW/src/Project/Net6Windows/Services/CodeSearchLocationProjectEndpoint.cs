/*
 * Answers code-search queries with symbols that the Omnisharp service finds in the open project.
 * If Omnisharp has not reached the Started status, it returns an empty result. Otherwise it asks
 * for at most ten symbols that match the search string and drops hits located in source-link
 * files. Each remaining hit becomes a SearchResult that records its file, line and column, and
 * whose weight falls with the hit's position in the list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services;

internal class CodeSearchLocationProjectEndpoint : OneWayProjectEndpointBase, ICodeSearchLocationProjectEndpoint
{
    private readonly IOmnisharpService _omnisharpService;
    private readonly IProjectWrapper _projectWrapper;

    public CodeSearchLocationProjectEndpoint(
        IOmnisharpService omnisharpService,
        IProjectWrapper projectWrapper)
    {
        _omnisharpService = omnisharpService;
        _projectWrapper = projectWrapper;
    }

    public async Task<JsonValue<SearchResult[]>> GetSearchResults(JsonValue<SearchParameters> searchParameters, System.Threading.CancellationToken token)
    {
        if (_omnisharpService.OmnisharpStatus != OmnisharpStatus.Started)
        {
            return JsonValueFactory.Create(Array.Empty<SearchResult>());
        }

        var unwrappedSearchParameters = searchParameters.Unwrap();

        // Weights run linearly from 0.95 for the first kept hit toward 0.5, and the step size is
        // based on MaxItemsToReturn.
        const double MinRelevanceSelection = 0.5;
        const double MaxRelevanceSelection = 0.95;
        const int MaxItemsToReturn = 10;
        var items = (await _omnisharpService.FindSymbols(new FindSymbolsRequest
        {
            Filter = unwrappedSearchParameters.SearchString,
            MaxItemsToReturn = MaxItemsToReturn,
        })).QuickFixes;

        // The index only increases inside Select, after the Where filter, so filtered-out hits use
        // no slot; with ten slots, kept hit 0 weighs 0.95, hit 1 weighs 0.95 - 0.45 * 0.1 = 0.905,
        // and hit 9 weighs 0.545.
        var index = 0;
        var searchResult = items
            .Where(x => !CodedWorkflowsProjectUtilities.IsSourceLink(x.FileName)) // don't show objects that are .nuget files or sources of import
            .Select(x => new SearchResult(
                id: new CodeSearchResultId(x.FileName, x.Line, x.Column),
                name: x.Text,
                description: x.FileName.MakeRelative(_projectWrapper.GetProjectPath()),
                tags: new[] { "CodeSegment" },
                locationId: "CodeSearchLocation",
                weight: MaxRelevanceSelection - ((MaxRelevanceSelection - MinRelevanceSelection) * (index++ / (double) MaxItemsToReturn))))
            .ToArray();

        return JsonValueFactory.Create(searchResult);
    }
}
