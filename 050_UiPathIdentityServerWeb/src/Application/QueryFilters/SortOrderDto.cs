/*
 * Sort direction for query filters, ascending or descending.
 */
namespace UiPath.IdentityServer.Web.Application.QueryFilters
{
    public enum SortOrderDto
    {
        Asc,
        Desc,
    }
}
