namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfMLSkillVersionDto
    {
        public ODataValueOfIEnumerableOfMLSkillVersionDto()
        {
            CustomInit();
        }

        public ODataValueOfIEnumerableOfMLSkillVersionDto(IList<MLSkillVersionDto> value = default(IList<MLSkillVersionDto>))
        {
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "value")]
        public IList<MLSkillVersionDto> Value { get; set; }
    }
}
