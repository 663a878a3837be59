namespace UiPath.Web.Client20_4.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class QueueRetryRate
    {
        /// <summary>
        /// Initializes a new instance of the QueueRetryRate class.
        /// </summary>
        public QueueRetryRate()
        {
          // With no partial implementation of CustomInit, a default-built QueueRetryRate has both
          // RetryNumber and RetryRate null.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the QueueRetryRate class.
        /// </summary>
        public QueueRetryRate(int? retryNumber = default(int?), double? retryRate = default(double?))
        {
            // The JSON names are camelCase ("retryNumber", "retryRate"), unlike the PascalCase
            // names in QueueProcessingStatusDto; the attribute, not the property name, fixes the
            // wire key.
            RetryNumber = retryNumber;
            RetryRate = retryRate;
            // CustomInit runs after the fields are set, so any defaults it applies see the
            // caller's values.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "retryNumber")]
        public int? RetryNumber { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "retryRate")]
        public double? RetryRate { get; set; }

    }
}
