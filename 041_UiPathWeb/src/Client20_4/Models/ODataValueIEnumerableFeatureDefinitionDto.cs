namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ODataValueIEnumerableFeatureDefinitionDto
    {
        public ODataValueIEnumerableFeatureDefinitionDto()
        {
            CustomInit();
        }

        public ODataValueIEnumerableFeatureDefinitionDto(IList<FeatureDefinitionDto> value = default(IList<FeatureDefinitionDto>))
        {
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "value")]
        public IList<FeatureDefinitionDto> Value { get; set; }
    }
}
