using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Defines the <see cref="InvitedUser" />.
    /// </summary>
    public class InvitedUser
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvitedUser"/> class.
        /// </summary>
        public InvitedUser()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvitedUser"/> class.
        /// </summary>
        public InvitedUser(IList<System.Guid?> groupIDs = default(IList<System.Guid?>), string name = default(string), string surname = default(string), string redirectUrl = default(string), string email = default(string), string language = default(string))
        {
            // The list element type is a nullable Guid, so single entries may be null.
            GroupIDs = groupIDs;
            Name = name;
            Surname = surname;
            // The redirect URL is sent as a plain string and is not checked to be a valid or
            // absolute URL.
            RedirectUrl = redirectUrl;
            Email = email;
            // Language is a free-form code; no format is enforced here.
            Language = language;
        }

        /// <summary>
        /// Gets or sets list of group ids to add to user
        /// </summary>
        [JsonProperty(PropertyName = "groupIDs")]
        public IList<System.Guid?> GroupIDs { get; set; }
        /// <summary>
        /// Gets or sets name.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets surname.
        /// </summary>
        [JsonProperty(PropertyName = "surname")]
        public string Surname { get; set; }
        /// <summary>
        /// Gets or sets invitationRedirectUrl.
        /// </summary>
        [JsonProperty(PropertyName = "redirectUrl")]
        public string RedirectUrl { get; set; }
        /// <summary>
        /// Gets or sets email.
        /// </summary>
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
        /// <summary>
        /// Gets or sets language.
        /// </summary>
        [JsonProperty(PropertyName = "language")]
        public string Language { get; set; }
    }
}
