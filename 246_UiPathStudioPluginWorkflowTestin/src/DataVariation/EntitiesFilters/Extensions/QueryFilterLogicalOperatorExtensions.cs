using UiPath.Studio.Entities.Models.Api;
using UiPath.Studio.Plugin.Workflow.Contracts.Entities;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters.Extensions;

internal static class QueryFilterLogicalOperatorExtensions
{
    /// <summary>The query model's operator for the one chosen in the query builder.</summary>
    public static LogicalOperator FromUILogicalOperator(this QueryFilterLogicalOperator logicalOperator)
        => logicalOperator == QueryFilterLogicalOperator.Or ? LogicalOperator.Or : LogicalOperator.And;
}
