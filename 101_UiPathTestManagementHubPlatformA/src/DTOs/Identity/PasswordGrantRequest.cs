/*
 * Carries the user name, the password and the requested scope list for the password grant call.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity
{
    using System.Collections.Generic;

    public class PasswordGrantRequest
    {
        public List<string> Scopes { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
