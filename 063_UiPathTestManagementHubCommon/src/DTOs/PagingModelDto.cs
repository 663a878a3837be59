/*
 * Wraps one page of items of type T together with a nested paging block, both read and written
 * through Newtonsoft.Json; three paging members have their JSON names given explicitly in lower
 * camel case.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.DTOs
{
    public class PagingModelDto<T>
    {
        [JsonProperty]
        public List<T> Data { get; set; }

        [JsonProperty]
        public PagingDto Paging { get; set; }

        public class PagingDto
        {
            [JsonProperty]
            public int Total { get; set; }

            [JsonProperty]
            public int Page { get; set; }

            [JsonProperty]
            public int Pages { get; set; }

            [JsonProperty("pageSize")]
            public int PageSize { get; set; }

            [JsonProperty]
            public int Returned { get; set; }

            /// <summary>
            /// PreviousPage and NextPage are true or false flags for whether a neighbouring page
            /// exists, not page numbers.
            /// </summary>
            [JsonProperty("previousPage")]
            public bool PreviousPage { get; set; }

            [JsonProperty("nextPage")]
            public bool NextPage { get; set; }
        }
    }
}
