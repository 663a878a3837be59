namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ODataValueIEnumerableFeatureValuesPerTenantDto
    {
        public ODataValueIEnumerableFeatureValuesPerTenantDto()
        {
            CustomInit();
        }

        public ODataValueIEnumerableFeatureValuesPerTenantDto(IList<FeatureValuesPerTenantDto> value = default(IList<FeatureValuesPerTenantDto>))
        {
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "value")]
        public IList<FeatureValuesPerTenantDto> Value { get; set; }
    }
}
