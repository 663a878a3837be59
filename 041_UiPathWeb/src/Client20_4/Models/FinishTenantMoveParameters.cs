namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Parameters that report how a tenant move operation ended.
    /// </summary>
    public class FinishTenantMoveParameters
    {
        /// <summary>
        /// Initializes a new instance of the FinishTenantMoveParameters class.
        /// </summary>
        public FinishTenantMoveParameters() { }

        /// <summary>
        /// Initializes a new instance of the FinishTenantMoveParameters class.
        /// </summary>
        public FinishTenantMoveParameters(string operationId, bool isSuccessful)
        {
            OperationId = operationId;
            // IsSuccessful is a plain bool, so leaving it unset sends false.
            IsSuccessful = isSuccessful;
        }
        [JsonProperty(PropertyName = "operationId")]
        public string OperationId { get; set; }

        [JsonProperty(PropertyName = "isSuccessful")]
        public bool IsSuccessful { get; set; }
        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Only OperationId is checked, and only for null. An empty string passes.
            if (OperationId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "OperationId");
            }
        }
    }
}
