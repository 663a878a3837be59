using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Entities;

/// <summary>
/// How the filters of the entity query builder are joined: all of them, or any of them.
/// </summary>
public enum QueryFilterLogicalOperator
{
    And,
    Or
}

/// <summary>
/// The entity that a query is built for, and the fields it can be filtered on.
/// </summary>
public class EntitiesMetadataInfo
{
    public string EntityName { get; set; }

    public IReadOnlyList<string> FieldNames { get; set; } = new List<string>();
}
