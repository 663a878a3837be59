/*
 * Adds a sort query to the paging fields of its base request and serializes it under the
 * "sort_query" key. The class is marked obsolete.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Paging;

namespace UiPath.TestManagementHub.Common.Sorting;

	[Obsolete("Deprecated. Should use the new paging function.")]
    public class PagingAndSortingRequestModel: PagingRequestModel
    {
        private string _sortQuery;
        
        public PagingAndSortingRequestModel()
        {
        }
        
        public PagingAndSortingRequestModel(int page, int pageSize, string sortQuery)
            : base(page, pageSize)
        {
            SortQuery = sortQuery;
        }

        [JsonProperty("sort_query")]
        public string SortQuery
        {
            get => _sortQuery;
            // A null value stays null. Any other value is trimmed, so "  name desc " is stored as
            // "name desc"; the constructor also goes through this setter.
            set => _sortQuery = value?.Trim();
        }
    }
