namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    
    /// <summary>
    /// Request body asking for an upload URL. Both fields are optional strings and use camel-case
    /// JSON names, unlike most models here.
    /// </summary>
    public class MLPackagesGenerateSignedUrlForMLPackageUploadParameters    {
        /// <summary>
        /// Initializes a new instance of the
        /// MLPackagesGenerateSignedUrlForMLPackageUploadParameters class.
        /// </summary>
        public MLPackagesGenerateSignedUrlForMLPackageUploadParameters()
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// MLPackagesGenerateSignedUrlForMLPackageUploadParameters class.
        /// </summary>
        public MLPackagesGenerateSignedUrlForMLPackageUploadParameters(string fileName = default(string), string contentType = default(string))
        {
            // Neither the file name nor the content type is checked for format or length.
            FileName = fileName;
            ContentType = contentType;
        }
    
        /// <summary>
        /// Gets or sets the FileName value.
        /// </summary>
        [JsonProperty(PropertyName = "fileName")]
        public string FileName { get; set; }
    
        /// <summary>
        /// Gets or sets the ContentType value.
        /// </summary>
        [JsonProperty(PropertyName = "contentType")]
        public string ContentType { get; set; }
    }
}
