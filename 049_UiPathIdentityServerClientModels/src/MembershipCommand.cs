using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Links one user to a set of groups; the ids are strings, not Guids, so any format passes
    /// through.
    /// </summary>
    public class MembershipCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MembershipCommand"/> class.
        /// </summary>
        public MembershipCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MembershipCommand"/> class.
        /// </summary>
        public MembershipCommand(string userId = default(string), IList<string> groupIds = default(IList<string>))
        {
            // The group id list is stored as given; duplicates and null entries are not filtered
            // out.
            UserId = userId;
            GroupIds = groupIds;
        }

        /// <summary>
        /// Gets or sets the id of the user.
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets a list of id's of the groups.
        /// </summary>
        [JsonProperty(PropertyName = "groupIds")]
        public IList<string> GroupIds { get; set; }
    }
}
