using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Outcome of an identity operation; the setters are private, so outside code sets the values
    /// only through the constructor or deserialization.
    /// </summary>
    public class IdentityResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityResult"/> class.
        /// </summary>
        public IdentityResult()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityResult"/> class.
        /// </summary>
        public IdentityResult(bool? succeeded = default(bool?), IList<IdentityError> errors = default(IList<IdentityError>))
        {
            // Succeeded may be null, which is neither success nor failure, and Errors may be null
            // even when Succeeded is false.
            Succeeded = succeeded;
            Errors = errors;
        }

        /// <summary>
        /// Gets flag indicating whether the operation was successful or not.
        /// </summary>
        [JsonProperty(PropertyName = "succeeded")]
        public bool? Succeeded { get; private set; }

        /// <summary>
        /// Gets list of errors that occurred during the operation.
        /// </summary>
        [JsonProperty(PropertyName = "errors")]
        public IList<IdentityError> Errors { get; private set; }

    }
}
