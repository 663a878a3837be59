namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// How the user changed the predicted mappings of a query-based source before pasting (or closing) the mapper.
    /// </summary>
    internal class UserMappingsChangesEvent
    {
        public bool IsExecuted { get; set; }

        public QueryChanges[] QueryChanges { get; set; }

        public ExtractorsChanges[] ExtractorsChanges { get; set; }
    }

    /// <summary>
    /// A query whose value the user took from other extractors than the recommended ones.
    /// </summary>
    internal class ExtractorsChanges
    {
        public string Query { get; set; }

        public string[] RecommendedExtractors { get; set; }

        public string[] FinalExtractors { get; set; }
    }

    /// <summary>
    /// A destination field whose query the user changed: the destination's own, the cached (predicted) one and the
    /// final one.
    /// </summary>
    internal class QueryChanges
    {
        public string DestinationQuery { get; set; }

        public string CachedQuery { get; set; }

        public string FinalQuery { get; set; }
    }
}
