using System.Net.Http;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    /// <summary>
    /// Request body with a single active flag. Validate has nothing to check because a bool cannot
    /// be null and is false when unset.
    /// </summary>
    public class SetUserActiveParameters
    {
        /// <summary>
        /// Initializes a new instance of the SetUserActiveParameters class.
        /// </summary>
        public SetUserActiveParameters()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SetUserActiveParameters class.
        /// </summary>
        public SetUserActiveParameters(bool active)
        {
            Active = active;
        }

        [JsonProperty(PropertyName = "active")]
        public bool Active { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
        }
    }
}
