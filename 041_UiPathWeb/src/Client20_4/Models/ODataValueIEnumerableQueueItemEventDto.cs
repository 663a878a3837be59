namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ODataValueIEnumerableQueueItemEventDto
    {
        public ODataValueIEnumerableQueueItemEventDto()
        {
            CustomInit();
        }

        public ODataValueIEnumerableQueueItemEventDto(IList<QueueItemEventDto> value = default(IList<QueueItemEventDto>))
        {
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "value")]
        public IList<QueueItemEventDto> Value { get; set; }
    }
}
