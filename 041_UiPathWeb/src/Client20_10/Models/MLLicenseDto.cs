namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    
    /// <summary>
    /// License figures for a tenant, with Allowed and Used sharing one shape so they can be
    /// compared field by field. Nothing is validated.
    /// </summary>
    public class MLLicenseDto    {
        /// <summary>
        /// Initializes a new instance of the MLLicenseDto class.
        /// </summary>
        public MLLicenseDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MLLicenseDto class.
        /// </summary>
        public MLLicenseDto(MLLicenseField allowed = default(MLLicenseField), string tenantKey = default(string), MLLicenseField used = default(MLLicenseField))
        {
            // Allowed and Used are stored as given, so both may be null and the same instance may
            // be passed for both.
            Allowed = allowed;
            TenantKey = tenantKey;
            Used = used;
        }
    
        /// <summary>
        /// Gets or sets the Allowed value.
        /// </summary>
        [JsonProperty(PropertyName = "Allowed")]
        public MLLicenseField Allowed { get; set; }
    
        /// <summary>
        /// Gets or sets the TenantKey value.
        /// </summary>
        [JsonProperty(PropertyName = "TenantKey")]
        public string TenantKey { get; set; }
    
        /// <summary>
        /// Gets or sets the Used value.
        /// </summary>
        [JsonProperty(PropertyName = "Used")]
        public MLLicenseField Used { get; set; }
    }
}
