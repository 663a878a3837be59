namespace UiPath.Orchestrator.Core.OData
{
    /// <summary>
    /// An OData query taken apart for stores that don't run LINQ: the filter, one sort key and the
    /// page. Skip and Take are null when the query gives no $skip or $top.
    /// </summary>
    public class ExtractedQueryOptions
    {
        public ExtractedFilter Filter { get; set; } = new ExtractedFilter();

        /// <summary>
        /// The property of the first $orderby clause (a path joined with '/'), null without one.
        /// </summary>
        public string SortExpression { get; set; }

        public bool SortAscending { get; set; }

        public int? Skip { get; set; }

        public int? Take { get; set; }
    }
}
