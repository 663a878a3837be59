/*
 * Holds the batch size for entity cleanup queries, which becomes 500 when the JSON omits it; the
 * section counts as default only while the value is still 500.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class EntityCleanupConfiguration
{
    private const int QueryBatchSizeDefaultValue = 500;

    public bool IsEmptyOrDefault() => QueryBatchSize == QueryBatchSizeDefaultValue;

    [DefaultValue(QueryBatchSizeDefaultValue)]
    [JsonProperty(nameof(QueryBatchSize), DefaultValueHandling = DefaultValueHandling.Populate)]
    public int QueryBatchSize { get; set; } = QueryBatchSizeDefaultValue;
}
