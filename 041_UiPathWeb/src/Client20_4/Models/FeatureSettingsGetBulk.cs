namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Request body that asks for feature settings for several tenants in one call.
    /// </summary>
    public class FeatureSettingsGetBulk
    {
        /// <summary>
        /// Initializes a new instance of the FeatureSettingsGetBulk class.
        /// </summary>
        public FeatureSettingsGetBulk() { }

        /// <summary>
        /// Initializes a new instance of the FeatureSettingsGetBulk class.
        /// </summary>
        public FeatureSettingsGetBulk(System.Collections.Generic.IList<int?> tenantIds)
        {
            // The list is stored by reference and not copied, so later changes to it show up in
            // this object.
            TenantIds = tenantIds;
        }
        [JsonProperty(PropertyName = "tenantIds")]
        public System.Collections.Generic.IList<int?> TenantIds { get; set; }
        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Only null is rejected. An empty list, or null entries within it, pass validation.
            if (TenantIds == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "TenantIds");
            }
        }
    }
}
