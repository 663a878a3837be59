using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Common.Search;

public static class SearchConfiguration
{
    /// <summary>
    /// Object types that search covers.
    /// </summary>
    public static readonly ObjectType[] SearchClasses = { Enums.ObjectType.TestCase,Enums.ObjectType.Requirement,Enums.ObjectType.TestSet};
    
    // wildcard *
    // see: https://lucene.apache.org/core/5_5_0/queryparser/org/apache/lucene/queryparser/classic/package-summary.html.
    public const char WildcardChar = '*';

    // Search all schema fields regardless of 'stored' configurations
    public const string SearchAllQuery = "*:*";

    // standardized field names that are common when accessing search results
    public const string Id = "Id";
    /// <summary>
    /// Field names shared by code that reads search results. Renaming one changes the field it
    /// looks up.
    /// </summary>
    public const string Name = "Name";
    public const string Objkey = "Objkey";
    public const string ObjectType = "ObjectType";
    public const string Label = "Label";
    public const string ProjectId = "ProjectId";
    public const string AutomationId = "AutomationId";
    public const string InternalId = "InternalId";
}
