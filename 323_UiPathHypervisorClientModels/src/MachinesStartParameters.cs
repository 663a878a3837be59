namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachinesStartParameters
    {
        /// <summary>
        /// Initializes a new instance of the MachinesStartParameters class.
        /// </summary>
        public MachinesStartParameters()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinesStartParameters class.
        /// </summary>
        /// <param name="request">MachinesStartParameters</param>
        public MachinesStartParameters(object request = default(object))
        {
            // The request is an untyped object, so any serializable value, or null, can be passed.
            Request = request;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Typed as object, so its contents are serialized as whatever runtime type is given.
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public object Request { get; set; }

    }
}
