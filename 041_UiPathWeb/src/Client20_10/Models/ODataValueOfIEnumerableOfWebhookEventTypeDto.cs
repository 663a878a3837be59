namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfWebhookEventTypeDto
    {
        /// <summary>
        /// Initializes a new instance of the ODataValueOfIEnumerableOfWebhookEventTypeDto class.
        /// </summary>
        public ODataValueOfIEnumerableOfWebhookEventTypeDto()
        {
          // CustomInit is a partial method, so with no implementation this call is compiled away
          // and leaves Value null.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ODataValueOfIEnumerableOfWebhookEventTypeDto class.
        /// </summary>
        public ODataValueOfIEnumerableOfWebhookEventTypeDto(IList<WebhookEventTypeDto> value = default(IList<WebhookEventTypeDto>))
        {
            // The list is stored as given, not copied, so later changes by the caller show through
            // this object.
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Matches the JSON key "value" that wraps an OData result; a missing key leaves Value
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<WebhookEventTypeDto> Value { get; set; }

    }
}
