using System.Collections.Generic;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// A subset of items representing a page of results
    /// </summary>
    public class PagedResultDto<TEntity>
    {
        /// <summary>
        /// The total number of items available across all pages
        /// </summary>
        public long TotalCount { get; set; }

        /// <summary>
        /// The collection of items representing the page of results
        /// </summary>
        public IEnumerable<TEntity> Results { get; set; }
    }
}
