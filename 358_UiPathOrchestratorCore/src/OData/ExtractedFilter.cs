using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.OData
{
    /// <summary>
    /// A $filter as the comparisons joined by 'and', plus at most one text search; ContainsFilter
    /// is null when the filter searches no text.
    /// </summary>
    public class ExtractedFilter
    {
        public List<BinaryOperationFilter> BinaryOperationFilters { get; } = new List<BinaryOperationFilter>();

        public ContainsFilter ContainsFilter { get; set; }
    }
}
