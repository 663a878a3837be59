namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class ODataValueOfInt32
    {
        /// <summary>
        /// Initializes a new instance of the ODataValueOfInt32 class.
        /// </summary>
        public ODataValueOfInt32()
        {
          // With no CustomInit body the object starts with Value null, not zero.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ODataValueOfInt32 class.
        /// </summary>
        public ODataValueOfInt32(int? value = default(int?))
        {
            // The value is nullable so an absent count can be told apart from a count of zero.
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Bound to the lower-case "value" key of the OData wrapper; a JSON null stays null.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public int? Value { get; set; }

    }
}
