/*
 * Fills a drop-down with workflow file paths from the workflow operations service. The paths are
 * filtered by a case-insensitive prefix, sorted, and paged with skip and limit. Each item becomes
 * a literal InArgument<string>, and reading back takes the argument's literal value.
 */
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using UiPath.Studio.Activities.Api.Workflow;
using UiPath.Shared.Activities;

namespace UiPath.Activities.System.Workflow.ViewModels;

internal class WokflowDynamicDataSourceBuilder : IDynamicDataSourceBuilder
{
    private readonly IWorkflowOperationsService? _workflowOperationsService;

    public WokflowDynamicDataSourceBuilder(IWorkflowOperationsService? workflowOperationsService)
    {  
        _workflowOperationsService = workflowOperationsService;
    }

    public async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
    {
        // When no service is given, the source is built with no items.
        var data = Enumerable.Empty<string>();

        if (_workflowOperationsService != null)
        {
            data = await _workflowOperationsService.GetWorkflowsFilePathsAsync();
        }

        // Sorting comes before Skip and Take so pages stay consistent across calls; for example,
        // skip 20 and limit 10 return sorted matches 21 to 30.
        var dataToDisplay = data.Where(s => s.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase)).OrderBy(s => s).Skip(skip).Take(limit);

        return DataSourceBuilder<string>
            .WithId(x => x)
            .WithLabel(x => x)
            .WithData(dataToDisplay?.ToList())
            .WithSingleItemConverter(s =>
            new InArgument<string>(s),
            s =>
            s.GetArgumentLiteralValue())
            .Build();
    }

    [Obsolete("Please use the override that supports pagination!")]
    public virtual async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, CancellationToken ct = default)
    {
        // Delegates with skip 0, so callers of this overload get the first page.
        return await GetDynamicDataSourceAsync(searchText, limit, 0, ct);
    }
}
