using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// One page of a listing that the service wraps in an object.
/// </summary>
public class PaginatedResultDto<T>
{
    [JsonProperty("page")] public int Page { get; set; }

    [JsonProperty("page_size")] public int PageSize { get; set; }

    [JsonProperty("total")] public int Total { get; set; }

    [JsonProperty("items")] public List<T> Items { get; set; }
}
