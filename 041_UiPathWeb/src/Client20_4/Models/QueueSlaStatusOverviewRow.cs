/*
 * Holds a queue name, a release name, an entity id and a health state for Newtonsoft.Json, and
 * converts the health-state enum to and from text. The nullable ToSerializedValue overload
 * forwards to the non-nullable one. The parse method is its inverse for the four listed names.
 */
namespace UiPath.Web.Client20_4.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Runtime;

    public partial class QueueSlaStatusOverviewRow
    {
        /// <summary>
        /// Initializes a new instance of the QueueSlaStatusOverviewRow class.
        /// </summary>
        public QueueSlaStatusOverviewRow()
        {
          // Deserialization uses this constructor and then the setters, so JSON values replace
          // whatever CustomInit sets.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the QueueSlaStatusOverviewRow class.
        /// </summary>
        public QueueSlaStatusOverviewRow(string queueName = default(string), string releaseName = default(string), QueueSlaStatusOverviewRowHealthState? healthState = default(QueueSlaStatusOverviewRowHealthState?), long? entityId = default(long?))
        {
            QueueName = queueName;
            ReleaseName = releaseName;
            // HealthState is nullable, so a row can carry no state at all, which differs from each
            // of the four named states.
            HealthState = healthState;
            EntityId = entityId;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "queueName")]
        public string QueueName { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "releaseName")]
        public string ReleaseName { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "healthState")]
        public QueueSlaStatusOverviewRowHealthState? HealthState { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "entityId")]
        public long? EntityId { get; set; }

    }
    internal static partial class QueueSlaStatusOverviewRowHealthStateEnumExtension
    {
        internal static string ToSerializedValue(this QueueSlaStatusOverviewRowHealthState? value)
        {
            // Null maps to null; any other value is unwrapped and converted by the overload below.
            return value == null ? null : ((QueueSlaStatusOverviewRowHealthState)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this QueueSlaStatusOverviewRowHealthState value)
        {
            switch( value )
            {
                case QueueSlaStatusOverviewRowHealthState.NoAht:
                    return "NoAht";
                case QueueSlaStatusOverviewRowHealthState.InSla:
                    return "InSla";
                case QueueSlaStatusOverviewRowHealthState.PredictedAtRisk:
                    return "PredictedAtRisk";
                case QueueSlaStatusOverviewRowHealthState.PredictedBreach:
                    return "PredictedBreach";
            }
            // An enum value outside the four cases, such as one produced by casting an integer,
            // returns null rather than throwing.
            return null;
        }

        internal static QueueSlaStatusOverviewRowHealthState? ParseQueueSlaStatusOverviewRowHealthState(this string value)
        {
            // Matching is exact and case-sensitive, so "InSla" parses, while "insla" and a null
            // string both return null. Each output of ToSerializedValue parses back to the same
            // member.
            switch( value )
            {
                case "NoAht":
                    return QueueSlaStatusOverviewRowHealthState.NoAht;
                case "InSla":
                    return QueueSlaStatusOverviewRowHealthState.InSla;
                case "PredictedAtRisk":
                    return QueueSlaStatusOverviewRowHealthState.PredictedAtRisk;
                case "PredictedBreach":
                    return QueueSlaStatusOverviewRowHealthState.PredictedBreach;
            }
            return null;
        }
    }
}
