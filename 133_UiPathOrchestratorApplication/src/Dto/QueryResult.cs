using System.Collections.Generic;
using Microsoft.AspNetCore.OData.Results;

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

        public IEnumerable<T> Data { get; }

        public int TotalEntitiesNumber { get; }
    }

    public static class QueryResult
    {
        public static QueryResult<T> Create<T>(IEnumerable<T> data, long totalEntitiesNumber) =>
            new QueryResult<T>(data, (int)totalEntitiesNumber);

        /// <summary>
        /// The page as an OData response: its items and the count of all matches, no next-page link.
        /// </summary>
        public static PageResult<T> ToPageResult<T>(this QueryResult<T> result) =>
            new PageResult<T>(result.Data, null, result.TotalEntitiesNumber);
    }
}
