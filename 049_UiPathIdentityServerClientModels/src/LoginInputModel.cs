using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Credentials for a login attempt; the username or email and the password are required by the
    /// constructor, the others are optional.
    /// </summary>
    public class LoginInputModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoginInputModel"/> class.
        /// </summary>
        public LoginInputModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginInputModel"/> class.
        /// </summary>
        public LoginInputModel(string usernameOrEmail, string password, bool? rememberLogin = default(bool?), string partitionName = default(string))
        {
            UsernameOrEmail = usernameOrEmail;
            // The password is held in plain text, so this object must not be logged or kept longer
            // than needed.
            Password = password;
            // Null means the caller gave no preference, which is not the same as false.
            RememberLogin = rememberLogin;
            PartitionName = partitionName;
        }

        /// <summary>
        /// Gets or sets the username or email used to authenticate.
        /// </summary>
        [JsonProperty(PropertyName = "usernameOrEmail")]
        public string UsernameOrEmail { get; set; }
        /// <summary>
        /// Gets or sets the password to authenticate with.
        /// </summary>
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
        /// <summary>
        /// Gets or sets whether to remember the authentication cookie.
        /// </summary>
        [JsonProperty(PropertyName = "rememberLogin")]
        public bool? RememberLogin { get; set; }
        /// <summary>
        /// Gets or sets the partition name to authenticate for.
        /// </summary>
        [JsonProperty(PropertyName = "partitionName")]
        public string PartitionName { get; set; }
    }
}
