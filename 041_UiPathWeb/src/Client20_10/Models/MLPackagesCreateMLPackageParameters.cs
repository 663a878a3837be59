namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    
    /// <summary>
    /// Request body for creating a package; it wraps the metadata under the lowercase JSON name
    /// "metadata".
    /// </summary>
    public class MLPackagesCreateMLPackageParameters    {
        /// <summary>
        /// Initializes a new instance of the MLPackagesCreateMLPackageParameters
        /// class.
        /// </summary>
        public MLPackagesCreateMLPackageParameters()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MLPackagesCreateMLPackageParameters
        /// class.
        /// </summary>
        public MLPackagesCreateMLPackageParameters(MLPackageMetaDataDto metadata = default(MLPackageMetaDataDto))
        {
            // Metadata may be null; nothing here requires it to be present.
            Metadata = metadata;
        }
    
        /// <summary>
        /// Gets or sets the Metadata value.
        /// </summary>
        [JsonProperty(PropertyName = "metadata")]
        public MLPackageMetaDataDto Metadata { get; set; }
    }
}
