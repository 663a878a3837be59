using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Application.Commands.IdentityResource
{
    /// <summary>
    /// Identity resource with the user claims it exposes.
    /// </summary>
    public class CreateIdentityResourceCommand
    {
        /// <summary>
        /// Identity resource name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Identity resource display name
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// List of user claims
        /// </summary>
        public List<string> UserClaims { get; set; }
    }
}
