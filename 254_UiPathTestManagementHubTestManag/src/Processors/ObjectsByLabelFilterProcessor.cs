/*
 * Narrows a test case query to the test cases that carry any label named in the object's saved
 * TestCasesByLabel filter. The filter comes from the object filter service, and the query stays
 * deferred.
 */
namespace UiPath.TestManagementHub.TestManagement.Processors;

using System;
using System.Linq;
using System.Threading.Tasks;
using Abstractions.DTOs;
using Domain;
using Abstractions.Enums;
using Abstractions.Processors;
using Newtonsoft.Json.Linq;
using Services;

public class ObjectsByLabelFilterProcessor<TEntity>(IObjectFilterService objectFilterService) : IObjectsByLabelFilterProcessor<TEntity>
    where TEntity : TestCaseEntity
{
    private static readonly FilterType FilterType = FilterType.TestCasesByLabel;
    private string[] _objectLabels;

    protected IObjectFilterService ObjectFilterService { get; } = objectFilterService ?? throw new ArgumentNullException(nameof(objectFilterService));

    public async Task<IQueryable<TEntity>> FilterAsync(IQueryable<TEntity> input, Guid objectId)
    {
        ObjectFilterDto filter = await ObjectFilterService.GetByObjectIdAndFilterTypeAsync(objectId, FilterType);
        // With no saved filter the result is empty, not the unfiltered input.
        if (filter is null) return input.Where(o => false);
        JToken filterExpression = filter.FilterExpression;
        _objectLabels = filterExpression.ToObject<string[]>();
        // For example, a filter of smoke and ui keeps a test case labelled ui and api, and drops
        // one labelled only api.
        var filteredQuery = input.Where(tc => tc.ObjectLabels.Any(ol => _objectLabels.Contains(ol.Name)));
        return filteredQuery;
    }
}
