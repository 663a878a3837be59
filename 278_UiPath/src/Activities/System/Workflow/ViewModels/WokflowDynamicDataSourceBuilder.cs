/*
 * Offers the project's workflow file paths as autocomplete choices for a string argument. Each
 * query fetches every path from the workflow operations service, keeps those that start with the
 * search text ignoring case, sorts them, and pages the result. It then builds a new data source
 * whose items convert to and from string literal arguments.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Studio.Activities.Api.Workflow;

namespace UiPath.Activities.System.Workflow.ViewModels;

internal class WokflowDynamicDataSourceBuilder : IDynamicDataSourceBuilder
{
    private readonly IWorkflowOperationsService _workflowOperationsService;

    public WokflowDynamicDataSourceBuilder(IWorkflowOperationsService workflowOperationsService)
    {
        _workflowOperationsService = workflowOperationsService;
    }

    public async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
    {
        // Sorting comes before Skip and Take, so consecutive pages follow one order as long as the
        // path list does not change.
        var workflows = (await _workflowOperationsService.GetWorkflowsFilePathsAsync())
            .Where(s => s.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase))
            .OrderBy(s => s)
            .Skip(skip)
            .Take(limit);

        // The path itself serves as both id and label.
        return DataSourceBuilder<string>.WithId(x => x)
            .WithLabel(x => x)
            .WithData(workflows.ToList())
            .WithSingleItemConverter(s => new InArgument<string>(s), s => s.GetArgumentLiteralValue())
            .Build();
    }

    /// <summary>
    /// Legacy overload that always returns the first page by passing skip 0.
    /// </summary>
    [Obsolete("Please use the override that supports pagination!")]
    public virtual async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, CancellationToken ct = default)
    {
        return await GetDynamicDataSourceAsync(searchText, limit, 0, ct);
    }
}
