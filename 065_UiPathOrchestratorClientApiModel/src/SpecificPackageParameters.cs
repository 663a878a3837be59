namespace UiPath.Orchestrator.Client.Api.Models
{
    /// <summary>
    /// Parameters for downloading a specific package version.
    /// </summary>
    public class SpecificPackageParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpecificPackageParameters"/> class.
        /// </summary>
        /// <param name="packageVersion">The version of the package to download.</param>
        public SpecificPackageParameters(string packageVersion = default(string))
        {
            // The value is stored as given, so null (the default) or an empty version reaches the
            // request body unchanged; no check happens here.
            PackageVersion = packageVersion;
        }

        /// <summary>
        /// Gets or sets the version of the package to download.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "packageVersion")]
        public string PackageVersion { get; set; }
    }
}
