namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ODataValueIEnumerableJobTriggerDto
    {
        public ODataValueIEnumerableJobTriggerDto()
        {
            CustomInit();
        }

        public ODataValueIEnumerableJobTriggerDto(IList<JobTriggerDto> value = default(IList<JobTriggerDto>))
        {
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "value")]
        public IList<JobTriggerDto> Value { get; set; }
    }
}
