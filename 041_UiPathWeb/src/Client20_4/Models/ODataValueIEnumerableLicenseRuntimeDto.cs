namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ODataValueIEnumerableLicenseRuntimeDto
    {
        public ODataValueIEnumerableLicenseRuntimeDto()
        {
            CustomInit();
        }

        public ODataValueIEnumerableLicenseRuntimeDto(IList<LicenseRuntimeDto> value = default(IList<LicenseRuntimeDto>))
        {
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "value")]
        public IList<LicenseRuntimeDto> Value { get; set; }
    }
}
