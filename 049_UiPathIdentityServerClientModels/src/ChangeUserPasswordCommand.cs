namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class ChangeUserPasswordCommand
    {
        /// <summary>
        /// Initializes a new instance of the ChangeUserPasswordCommand class.
        /// </summary>
        public ChangeUserPasswordCommand()
        {
            // Defaults added in another part of the partial class apply after construction.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ChangeUserPasswordCommand class.
        /// </summary>
        public ChangeUserPasswordCommand(string oldPassword = default(string), string newPassword = default(string))
        {
            // Unlike ChangePasswordModel, this carries no user id, and both passwords are
            // optional.
            OldPassword = oldPassword;
            NewPassword = newPassword;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Held and serialized as plain strings. Null is sent when unset.
        /// </summary>
        [JsonProperty(PropertyName = "oldPassword")]
        public string OldPassword { get; set; }

        [JsonProperty(PropertyName = "newPassword")]
        public string NewPassword { get; set; }

    }
}
