namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ODataValueIEnumerableLicenseNamedUserDto
    {
        public ODataValueIEnumerableLicenseNamedUserDto()
        {
            CustomInit();
        }

        public ODataValueIEnumerableLicenseNamedUserDto(IList<LicenseNamedUserDto> value = default(IList<LicenseNamedUserDto>))
        {
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "value")]
        public IList<LicenseNamedUserDto> Value { get; set; }
    }
}
