namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for QueueSlaPredictionSortableColumn, the same values as QueueSlaMonitoringSortingPaginationFilterOrderBy.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum QueueSlaPredictionSortableColumn
    {
        [EnumMember(Value = "QueueId")]
        QueueId,
        [EnumMember(Value = "QueueName")]
        QueueName
    }
}
