/*
 * Extends IQuery with settable From and Size values for paging.
 */
namespace UiPath.Core.Model.Query
{
    public interface IPaginatedQuery : IQuery
    {
        int From { get; set; }
        int Size { get; set; }
    }
}
