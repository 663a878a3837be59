namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    public partial class ChangePasswordModel
    {
        /// <summary>
        /// Initializes a new instance of the ChangePasswordModel class.
        /// </summary>
        public ChangePasswordModel()
        {
            // UserId starts as the default Guid value, and both passwords start null.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ChangePasswordModel class.
        /// </summary>
        public ChangePasswordModel(System.Guid userId, string oldPassword, string newPassword)
        {
            // All three arguments are required, though null passwords are not rejected.
            UserId = userId;
            // Passwords are held and serialized as plain strings.
            OldPassword = oldPassword;
            NewPassword = newPassword;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Not nullable, so this key is always written. An unset value is sent as the default Guid,
        /// never as null.
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public System.Guid UserId { get; set; }

        [JsonProperty(PropertyName = "oldPassword")]
        public string OldPassword { get; set; }

        [JsonProperty(PropertyName = "newPassword")]
        public string NewPassword { get; set; }

    }
}
