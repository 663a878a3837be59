namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for QueueSlaMonitoringSortingPaginationFilterOrderBy; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum QueueSlaMonitoringSortingPaginationFilterOrderBy
    {
        [EnumMember(Value = "QueueId")]
        QueueId,
        [EnumMember(Value = "QueueName")]
        QueueName
    }
}
