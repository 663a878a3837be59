/*
 * Paging and sorting input made of a free-text Query, a From offset, a page Size, a sort field and
 * a direction; nothing here checks their ranges.
 */
namespace UiPath.Core.Model.Query
{
    public class SearchQuery : IPaginatedQuery
    {
        public string Query { get; set; }
        public int From { get; set; }
        public int Size { get; set; }
        public string OrderBy { get; set; }
        public bool Ascending { get; set; }
    }
}
