namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    
    /// <summary>
    /// Counts for two license kinds. Their JSON names contain underscores, while the C# names drop
    /// them.
    /// </summary>
    public class MLLicenseField    {
        /// <summary>
        /// Initializes a new instance of the MLLicenseField class.
        /// </summary>
        public MLLicenseField()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MLLicenseField class.
        /// </summary>
        public MLLicenseField(System.Nullable<long> aIROBOT = default(System.Nullable<long>), System.Nullable<long> aIGPU = default(System.Nullable<long>))
        {
            // Either count may be null, meaning the value was not present, which is not the same
            // as zero.
            AIROBOT = aIROBOT;
            AIGPU = aIGPU;
        }
    
        /// <summary>
        /// Gets or sets the AI_ROBOT value.
        /// </summary>
        [JsonProperty(PropertyName = "AI_ROBOT")]
        public System.Nullable<long> AIROBOT { get; set; }
    
        /// <summary>
        /// Gets or sets the AI_GPU value.
        /// </summary>
        [JsonProperty(PropertyName = "AI_GPU")]
        public System.Nullable<long> AIGPU { get; set; }
    }
}
