namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// 
    /// </summary>
    public partial class ResetPasswordModel
    {
        /// <summary>
        /// Initializes a new instance of the ResetPasswordModel class.
        /// </summary>
        public ResetPasswordModel()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ResetPasswordModel class.
        /// </summary>
        public ResetPasswordModel(System.Guid userId, string password, string confirmPassword = default(string), string code = default(string))
        {
            // UserId is a non-nullable Guid; when the parameterless constructor is used it stays
            // Guid.Empty and is still serialized.
            UserId = userId;
            // Password is a required constructor argument but is not checked here; null is stored
            // and sent as is.
            Password = password;
            ConfirmPassword = confirmPassword;
            Code = code;
            // CustomInit runs after all four fields are set so any hook sees the final values.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public System.Guid UserId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "confirmPassword")]
        public string ConfirmPassword { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

    }
}
