namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for QueueSlaStatusOverviewRowHealthState; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum QueueSlaStatusOverviewRowHealthState
    {
        [EnumMember(Value = "NoAht")]
        NoAht,
        [EnumMember(Value = "InSla")]
        InSla,
        [EnumMember(Value = "PredictedAtRisk")]
        PredictedAtRisk,
        [EnumMember(Value = "PredictedBreach")]
        PredictedBreach
    }
}
