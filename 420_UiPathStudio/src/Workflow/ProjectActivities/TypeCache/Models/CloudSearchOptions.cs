/*
 * Search text, tag text and paging values for a cloud search.
 */
namespace UiPath.Studio.Workflow.ProjectActivities.TypeCache.Models
{
    public sealed class CloudSearchOptions
    {
        public const int MaxChunk = 250;
        public string SearchedText { get; set; }
        public string TagsSearchedText { get; set; }
        /// <summary>
        /// Starts at MaxChunk, 250, while Skip starts at zero.
        /// </summary>
        public int Limit { get; set; } = MaxChunk;
        public int Skip { get; set; }
    }
}
