using System.Collections.Generic;
using System.Linq;

namespace UiPath.Orchestrator.Application.Dto
{
    /// <summary>
    /// One page of a list and the number of all its matches, which can exceed the page.
    /// </summary>
    public class QueryResult<T>
    {
        public QueryResult(IEnumerable<T> data, int totalEntitiesNumber)
        {
            Data = data;
            TotalEntitiesNumber = totalEntitiesNumber;
        }

        /// <summary>
        /// All the items there are: the total is their count.
        /// </summary>
        public QueryResult(IEnumerable<T> data)
            : this(data, data.Count())
        {
        }

        public IEnumerable<T> Data { get; }

        public int TotalEntitiesNumber { get; }
    }

    public static class QueryResult
    {
        public static QueryResult<T> Create<T>(IEnumerable<T> data, long totalEntitiesNumber) =>
            new QueryResult<T>(data, (int)totalEntitiesNumber);
    }
}
