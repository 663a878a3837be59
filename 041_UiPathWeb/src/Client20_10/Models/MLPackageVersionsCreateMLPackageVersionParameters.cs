namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    
    /// <summary>
    /// Request body for creating a package version; it has the same shape as the package creation
    /// body and also uses "metadata".
    /// </summary>
    public class MLPackageVersionsCreateMLPackageVersionParameters    {
        /// <summary>
        /// Initializes a new instance of the
        /// MLPackageVersionsCreateMLPackageVersionParameters class.
        /// </summary>
        public MLPackageVersionsCreateMLPackageVersionParameters()
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// MLPackageVersionsCreateMLPackageVersionParameters class.
        /// </summary>
        public MLPackageVersionsCreateMLPackageVersionParameters(MLPackageMetaDataDto metadata = default(MLPackageMetaDataDto))
        {
            // A null metadata value is accepted without complaint.
            Metadata = metadata;
        }
    
        /// <summary>
        /// Gets or sets the Metadata value.
        /// </summary>
        [JsonProperty(PropertyName = "metadata")]
        public MLPackageMetaDataDto Metadata { get; set; }
    }
}
