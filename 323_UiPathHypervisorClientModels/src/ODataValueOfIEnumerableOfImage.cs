namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ODataValueOfIEnumerableOfImage
    {
        /// <summary>
        /// Initializes a new instance of the ODataValueOfIEnumerableOfImage
        /// class.
        /// </summary>
        public ODataValueOfIEnumerableOfImage()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ODataValueOfIEnumerableOfImage
        /// class.
        /// </summary>
        /// <param name="value">ODataValueOfIEnumerableOfImage</param>
        public ODataValueOfIEnumerableOfImage(IList<Image> value = default(IList<Image>))
        {
            // Wraps the image list under the OData "value" key.
            Value = value;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Lowercase "value"; null if the field is missing.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<Image> Value { get; set; }

    }
}
