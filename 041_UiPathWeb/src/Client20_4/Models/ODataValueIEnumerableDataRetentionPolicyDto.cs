namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ODataValueIEnumerableDataRetentionPolicyDto
    {
        public ODataValueIEnumerableDataRetentionPolicyDto()
        {
            CustomInit();
        }

        public ODataValueIEnumerableDataRetentionPolicyDto(IList<DataRetentionPolicyDto> value = default(IList<DataRetentionPolicyDto>))
        {
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "value")]
        public IList<DataRetentionPolicyDto> Value { get; set; }
    }
}
