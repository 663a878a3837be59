using System.Collections.Generic;




using Newtonsoft.Json;



namespace UiPath.DocumentUnderstanding.Persistence
{

    public class ODataValueIEnumerableBucketDto
    {
        /// <summary>
        /// Initializes a new instance of the ODataValueIEnumerableBucketDto class.
        /// </summary>
        public ODataValueIEnumerableBucketDto() { }

        /// <summary>
        /// Initializes a new instance of the ODataValueIEnumerableBucketDto class.
        /// </summary>
        public ODataValueIEnumerableBucketDto(string odatacontext = default(string), IList<BucketDto> value = default(IList<BucketDto>))
        {
            Odatacontext = odatacontext;
            Value = value;
        }
        
        [JsonProperty(PropertyName = "@odata.context")]
        public string Odatacontext { get; set; }
        
        [JsonProperty(PropertyName = "value")]
        public IList<BucketDto> Value { get; set; }
    }

}
