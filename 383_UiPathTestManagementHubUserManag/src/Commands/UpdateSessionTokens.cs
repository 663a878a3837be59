/*
 * Command that pairs a Guid with an access token and a refresh token to store together.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Commands
{
    public class UpdateSessionTokens : CommandBase
    {
        public Guid Id { get; set; }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }
}
