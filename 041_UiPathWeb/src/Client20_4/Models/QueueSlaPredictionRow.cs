/*
 * Holds one row of prediction values that Newtonsoft.Json reads from or writes to JSON, with
 * camelCase keys set by each JsonProperty attribute. Both constructors store values and then call
 * the CustomInit hook. There is no Validate method and no computation, so every count, duration
 * and date is kept exactly as supplied, and any property may be null.
 */
namespace UiPath.Web.Client20_4.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    public partial class QueueSlaPredictionRow
    {
        /// <summary>
        /// Initializes a new instance of the QueueSlaPredictionRow class.
        /// </summary>
        public QueueSlaPredictionRow()
        {
          // Deserialization goes through this constructor and then the property setters, so values
          // set in CustomInit here are overwritten by any matching JSON members.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the QueueSlaPredictionRow class.
        /// </summary>
        public QueueSlaPredictionRow(long? queueDefinitionId = default(long?), string queueName = default(string), string releaseName = default(string), long? itemCount = default(long?), long? itemsWithSla = default(long?), long? itemsInSla = default(long?), long? itemsAtRisk = default(long?), long? itemsAtRiskAtPredictionTime = default(long?), long? itemsOutOfSla = default(long?), long? itemsOutOfSlaAtPredictionTime = default(long?), long? runningRobots = default(long?), double? ahtInSeconds = default(double?), DateTime? firstSlaBreach = default(DateTime?), DateTime? firstRiskSlaBreach = default(DateTime?), long? robotsToBeAtSla = default(long?), long? robotsToBeAtRisk = default(long?), DateTime? predictionTime = default(DateTime?))
        {
            // All 17 arguments default to null. A caller naming only queueDefinitionId: 4 and
            // itemCount: 10 gets a row whose other 15 properties are null.
            QueueDefinitionId = queueDefinitionId;
            QueueName = queueName;
            ReleaseName = releaseName;
            ItemCount = itemCount;
            // No relation between the counts is enforced. ItemsInSla, ItemsAtRisk and
            // ItemsOutOfSla need not add up to ItemsWithSla or stay below ItemCount, and negative
            // values are accepted.
            ItemsWithSla = itemsWithSla;
            ItemsInSla = itemsInSla;
            ItemsAtRisk = itemsAtRisk;
            // The AtPredictionTime counts are stored separately from ItemsAtRisk and ItemsOutOfSla
            // and are not derived from them or from PredictionTime.
            ItemsAtRiskAtPredictionTime = itemsAtRiskAtPredictionTime;
            ItemsOutOfSla = itemsOutOfSla;
            ItemsOutOfSlaAtPredictionTime = itemsOutOfSlaAtPredictionTime;
            RunningRobots = runningRobots;
            // AhtInSeconds is a double, unlike the long counts, so fractional seconds such as 12.5
            // are kept.
            AhtInSeconds = ahtInSeconds;
            // The three DateTime values are kept as given, with their Kind unchanged. Nothing
            // checks their order relative to PredictionTime.
            FirstSlaBreach = firstSlaBreach;
            FirstRiskSlaBreach = firstRiskSlaBreach;
            RobotsToBeAtSla = robotsToBeAtSla;
            RobotsToBeAtRisk = robotsToBeAtRisk;
            PredictionTime = predictionTime;
            // CustomInit is called after all assignments, so a body supplied in another part of
            // this partial class sees the final constructor values.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "queueDefinitionId")]
        public long? QueueDefinitionId { get; set; }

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
        [JsonProperty(PropertyName = "itemCount")]
        public long? ItemCount { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "itemsWithSla")]
        public long? ItemsWithSla { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "itemsInSla")]
        public long? ItemsInSla { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "itemsAtRisk")]
        public long? ItemsAtRisk { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "itemsAtRiskAtPredictionTime")]
        public long? ItemsAtRiskAtPredictionTime { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "itemsOutOfSla")]
        public long? ItemsOutOfSla { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "itemsOutOfSlaAtPredictionTime")]
        public long? ItemsOutOfSlaAtPredictionTime { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "runningRobots")]
        public long? RunningRobots { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "ahtInSeconds")]
        public double? AhtInSeconds { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "firstSlaBreach")]
        public DateTime? FirstSlaBreach { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "firstRiskSlaBreach")]
        public DateTime? FirstRiskSlaBreach { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "robotsToBeAtSla")]
        public long? RobotsToBeAtSla { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "robotsToBeAtRisk")]
        public long? RobotsToBeAtRisk { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "predictionTime")]
        public DateTime? PredictionTime { get; set; }

    }
}
