namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// The requests that expand a lazily detected schema: from the queries the user typed, or to the layout of the
/// destination schema.
/// </summary>
internal static class LoadLazySchemaRequests
{
    internal abstract class LoadLazySchemaRequest
    {
        public Schema LazySchema { get; init; }
    }

    internal class LoadLazySchemaFromQueriesRequest : LoadLazySchemaRequest
    {
        public string[] Queries { get; init; }

        /// <summary>The queries already answered, with their values, so they are not asked again.</summary>
        public QueryResult[] ExistingQueries { get; init; }
    }

    internal class LoadLazySchemaFromSchemaRequest : LoadLazySchemaRequest
    {
        public Schema DestinationSchema { get; init; }
    }

    /// <summary>A query and its values: one value, or the column values of a table.</summary>
    internal record QueryResult(string Query, string[] Values, bool IsTable);
}
