using System;
using UiPath.IdentityServer.Web.Application.Dto;

namespace UiPath.IdentityServer.Web.Application.Commands.User
{
    public class CreateUserCommand : CreateUserCommandBase
    {
        /// <summary>
        /// The user's partition global Id.
        /// </summary>
        /// <example>e65ee110-4cae-4e6f-96d9-213ca967fc93</example>
        public Guid PartitionGlobalId { get; set; }

        /// <summary>
        /// The user's password. If this is not provided, the user will be required to provide a password on their first login.
        /// </summary>
        /// <example>P@ssw0rd</example>
        public string Password { get; set; }

        /// <summary>
        /// Indicates if the password should be validated.
        /// </summary>
        /// <example>true</example>
        public bool ValidatePassword { get; set; }

        /// <summary>
        /// Groups the new user is added to.
        /// </summary>
        public Guid[] GroupIDs { get; set; }

        /// <summary>
        /// External logins linked to the user when it is created.
        /// </summary>
        public CreateUserLoginCommand[] UserLogins { get; set; }
    }

    /// <summary>
    /// One external login, given as the provider, the user's key at that provider and a display
    /// name.
    /// </summary>
    public class CreateUserLoginCommand
    {
        public string LoginProvider { get; set; }
        public string ProviderKey { get; set; }
        public string ProviderDisplayName { get; set; }
    }
}
