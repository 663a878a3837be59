using Microsoft.AspNetCore.OData.Results;
using UiPath.Orchestrator.Application.Dto;

namespace UiPath.Orchestrator.Web.Common.Extensions
{
    public static class QueryResultExtensions
    {
        /// <summary>
        /// The page as an OData response: its items and the count of all matches, no next-page link.
        /// </summary>
        public static PageResult<T> ToPageResult<T>(this QueryResult<T> result) =>
            new PageResult<T>(result.Data, null, result.TotalEntitiesNumber);
    }
}
