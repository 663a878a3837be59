/*
 * Generic envelopes: ResponseData wraps any AI Fabric reply with its code and message, and
 * PageData carries one page of items with its paging figures.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UiPath.Orchestrator.AiFabric.Model
{
    public class ResponseData<T>
    {
        [JsonProperty("respCode")]
        public int ResponseCode { get; set; }

        [JsonProperty("respMsg")]
        public string ResponseMessage { get; set; }

        [JsonProperty("data")]
        public T Data { get; set; }
    }

    public class PageData<T>
    {
        [JsonProperty("pageSize")]
        public int PageSize { get; set; }

        [JsonProperty("pageNum")]
        public int PageNum { get; set; }

        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }

        [JsonProperty("dataList")]
        public List<T> DataList { get; set; }

        /// <summary>
        /// Counts only the items in this page, 0 when DataList is null; with a 20-item page 2 out
        /// of 45 items, Size is 20 and TotalCount 45.
        /// </summary>
        [JsonIgnore]
        public int Size => DataList != null ? DataList.Count : default;
    }
}
