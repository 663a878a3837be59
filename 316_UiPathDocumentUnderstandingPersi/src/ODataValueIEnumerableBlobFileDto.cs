using System.Collections.Generic;




using Newtonsoft.Json;



namespace UiPath.DocumentUnderstanding.Persistence
{

    public class ODataValueIEnumerableBlobFileDto
    {
        /// <summary>
        /// Initializes a new instance of the ODataValueIEnumerableBlobFileDto class.
        /// </summary>
        public ODataValueIEnumerableBlobFileDto() { }

        /// <summary>
        /// Initializes a new instance of the ODataValueIEnumerableBlobFileDto class.
        /// </summary>
        public ODataValueIEnumerableBlobFileDto(string odatacontext = default(string), IList<BlobFileDto> value = default(IList<BlobFileDto>))
        {
            Odatacontext = odatacontext;
            Value = value;
        }
        
        [JsonProperty(PropertyName = "@odata.context")]
        public string Odatacontext { get; set; }
        
        [JsonProperty(PropertyName = "value")]
        public IList<BlobFileDto> Value { get; set; }
    }

}
