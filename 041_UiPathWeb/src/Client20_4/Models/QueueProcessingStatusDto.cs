/*
 * Holds one JSON object's worth of values for Newtonsoft.Json to read and write, and does nothing
 * beyond storing them. Each JsonProperty name is identical to its property name, so the wire keys
 * here are PascalCase, unlike the camelCase keys in the neighbouring models. Every property is
 * nullable, so a missing or null JSON member leaves the property null rather than zero or false.
 * Both constructors end by calling the partial CustomInit hook. The class has no Validate method,
 * so no range or consistency checks are applied to stored values.
 */
namespace UiPath.Web.Client20_4.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class QueueProcessingStatusDto
    {
        /// <summary>
        /// Initializes a new instance of the QueueProcessingStatusDto class.
        /// </summary>
        public QueueProcessingStatusDto()
        {
          // Newtonsoft.Json builds instances through this parameterless constructor and then
          // assigns each property through its setter. When CustomInit runs here every property is
          // still null, and anything it sets can be replaced by incoming JSON.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the QueueProcessingStatusDto class.
        /// </summary>
        public QueueProcessingStatusDto(int? itemsToProcess = default(int?), int? itemsInProgress = default(int?), long? queueDefinitionId = default(long?), string queueDefinitionName = default(string), string queueDefinitionDescription = default(string), bool? queueDefinitionAcceptAutomaticallyRetry = default(bool?), int? queueDefinitionMaxNumberOfRetries = default(int?), bool? queueDefinitionEnforceUniqueReference = default(bool?), decimal? processingMeanTime = default(decimal?), int? successfulTransactionsNo = default(int?), int? applicationExceptionsNo = default(int?), int? businessExceptionsNo = default(int?), decimal? successfulTransactionsProcessingTime = default(decimal?), decimal? applicationExceptionsProcessingTime = default(decimal?), decimal? businessExceptionsProcessingTime = default(decimal?), int? totalNumberOfTransactions = default(int?), System.DateTime? lastProcessed = default(System.DateTime?), string releaseName = default(string), bool? specificDataJsonSchemaExists = default(bool?), bool? outputDataJsonSchemaExists = default(bool?), bool? analyticsDataJsonSchemaExists = default(bool?), long? processScheduleId = default(long?), long? id = default(long?))
        {
            // Every argument defaults to null, so a caller can name only the values it has. For
            // example, new QueueProcessingStatusDto(itemsToProcess: 5, id: 7) leaves the other 21
            // properties null. Values are stored as passed, with no range checks.
            ItemsToProcess = itemsToProcess;
            ItemsInProgress = itemsInProgress;
            QueueDefinitionId = queueDefinitionId;
            // Strings are stored as given; null and empty are both accepted and stay distinct.
            QueueDefinitionName = queueDefinitionName;
            QueueDefinitionDescription = queueDefinitionDescription;
            QueueDefinitionAcceptAutomaticallyRetry = queueDefinitionAcceptAutomaticallyRetry;
            QueueDefinitionMaxNumberOfRetries = queueDefinitionMaxNumberOfRetries;
            QueueDefinitionEnforceUniqueReference = queueDefinitionEnforceUniqueReference;
            // ProcessingMeanTime is stored as passed and is not computed from the three
            // per-outcome processing times or from the transaction counts set below.
            ProcessingMeanTime = processingMeanTime;
            SuccessfulTransactionsNo = successfulTransactionsNo;
            ApplicationExceptionsNo = applicationExceptionsNo;
            BusinessExceptionsNo = businessExceptionsNo;
            SuccessfulTransactionsProcessingTime = successfulTransactionsProcessingTime;
            ApplicationExceptionsProcessingTime = applicationExceptionsProcessingTime;
            BusinessExceptionsProcessingTime = businessExceptionsProcessingTime;
            // Nothing here keeps TotalNumberOfTransactions equal to SuccessfulTransactionsNo plus
            // ApplicationExceptionsNo plus BusinessExceptionsNo. If 3, 1 and 2 are passed for
            // those and 10 is given here, the object holds 10, so consumers must not assume the
            // sum.
            TotalNumberOfTransactions = totalNumberOfTransactions;
            // The DateTime value, including its Kind, is kept exactly as supplied; nothing here
            // converts it to UTC or local time.
            LastProcessed = lastProcessed;
            ReleaseName = releaseName;
            // The three schema flags are independent nullable booleans, so null, false and true
            // are three distinct states a caller can tell apart.
            SpecificDataJsonSchemaExists = specificDataJsonSchemaExists;
            OutputDataJsonSchemaExists = outputDataJsonSchemaExists;
            AnalyticsDataJsonSchemaExists = analyticsDataJsonSchemaExists;
            ProcessScheduleId = processScheduleId;
            Id = id;
            // CustomInit runs after every assignment, so a body supplied in another part of this
            // partial class sees the constructor's values and may adjust them. With no such body,
            // the call has no effect.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "ItemsToProcess")]
        public int? ItemsToProcess { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "ItemsInProgress")]
        public int? ItemsInProgress { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "QueueDefinitionId")]
        public long? QueueDefinitionId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "QueueDefinitionName")]
        public string QueueDefinitionName { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "QueueDefinitionDescription")]
        public string QueueDefinitionDescription { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "QueueDefinitionAcceptAutomaticallyRetry")]
        public bool? QueueDefinitionAcceptAutomaticallyRetry { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "QueueDefinitionMaxNumberOfRetries")]
        public int? QueueDefinitionMaxNumberOfRetries { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "QueueDefinitionEnforceUniqueReference")]
        public bool? QueueDefinitionEnforceUniqueReference { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "ProcessingMeanTime")]
        public decimal? ProcessingMeanTime { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "SuccessfulTransactionsNo")]
        public int? SuccessfulTransactionsNo { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "ApplicationExceptionsNo")]
        public int? ApplicationExceptionsNo { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "BusinessExceptionsNo")]
        public int? BusinessExceptionsNo { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "SuccessfulTransactionsProcessingTime")]
        public decimal? SuccessfulTransactionsProcessingTime { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "ApplicationExceptionsProcessingTime")]
        public decimal? ApplicationExceptionsProcessingTime { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "BusinessExceptionsProcessingTime")]
        public decimal? BusinessExceptionsProcessingTime { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "TotalNumberOfTransactions")]
        public int? TotalNumberOfTransactions { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "LastProcessed")]
        public System.DateTime? LastProcessed { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "ReleaseName")]
        public string ReleaseName { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "SpecificDataJsonSchemaExists")]
        public bool? SpecificDataJsonSchemaExists { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "OutputDataJsonSchemaExists")]
        public bool? OutputDataJsonSchemaExists { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "AnalyticsDataJsonSchemaExists")]
        public bool? AnalyticsDataJsonSchemaExists { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "ProcessScheduleId")]
        public long? ProcessScheduleId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public long? Id { get; set; }

    }
}
