using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Both values are required by this constructor, unlike the optional parameters used elsewhere;
    /// the parameterless one is kept for deserialization.
    /// </summary>
    public class ForgotPasswordModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForgotPasswordModel"/> class.
        /// </summary>
        public ForgotPasswordModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ForgotPasswordModel"/> class.
        /// </summary>
        public ForgotPasswordModel(string usernameOrEmail, string partitionName)
        {
            // No trimming or validation is done here; the field may hold either a username or an
            // email.
            UsernameOrEmail = usernameOrEmail;
            PartitionName = partitionName;
        }

        /// <summary>
        /// Gets or sets the username or email used to authenticate.
        /// </summary>
        [JsonProperty(PropertyName = "usernameOrEmail")]
        public string UsernameOrEmail { get; set; }
        /// <summary>
        /// Gets or sets the partition name to authenticate for.
        /// </summary>
        [JsonProperty(PropertyName = "partitionName")]
        public string PartitionName { get; set; }
    }
}
