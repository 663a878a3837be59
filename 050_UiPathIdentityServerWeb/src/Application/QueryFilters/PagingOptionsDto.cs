using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Application.QueryFilters
{
    /// <summary>
    /// The paging options used to return a page of a set of results
    /// </summary>
    public class PagingOptionsDto
    {
        /// <summary>
        /// Number of records to skip
        /// </summary>
        /// <example>0</example>
        [Range(0, int.MaxValue)]
        public int Skip { get; set; }

        /// <summary>
        /// Maximum number of records to return
        /// </summary>
        /// <example>10</example>
        [Range(0, int.MaxValue)]
        public int Top { get; set; } = 10;
    }
}
