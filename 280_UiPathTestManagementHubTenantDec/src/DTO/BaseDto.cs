namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO
{
    using Newtonsoft.Json;

    /// <summary>
    /// Base class for all DTO
    /// </summary>
    public abstract class BaseDto
    {
        /// <summary>
        /// Every DTO prints as its JSON form, so log output shows all property values.
        /// </summary>
        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
