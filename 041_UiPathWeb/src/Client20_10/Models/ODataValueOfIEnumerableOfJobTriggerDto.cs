namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfJobTriggerDto
    {
        public ODataValueOfIEnumerableOfJobTriggerDto()
        {
            CustomInit();
        }

        public ODataValueOfIEnumerableOfJobTriggerDto(IList<JobTriggerDto> value = default(IList<JobTriggerDto>))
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
