/*
 * Holds the SearchProvider that the search section selects through its searchProvider key.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.Configuration.Abstractions.DTOs;

public class SearchConfigurationDto
{
    [JsonProperty("searchProvider")]
    public SearchProvider SearchProvider { get; set; }
}
