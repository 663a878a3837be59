/*
 * Outgoing SCIM group resource; the constructor sets the core Group schema, an empty Meta and an
 * empty Members list, so none of them starts out null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Directory.SCIM.Commands
{
    public class SCIMGroupDTO : SCIMObjectsBase
    {
        public List<string> Schemas { get; set; }

        public string Id { get; set; }

        public string ExternalId { get; set; }

        public Meta Meta { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// ToScimGroupDTO does not fill this list, so it stays empty there.
        /// </summary>
        public List<string> Members { get; set; }

        public SCIMGroupDTO()
        {
            Schemas = new List<string> { "urn:ietf:params:scim:schemas:core:2.0:Group" };
            Meta = new Meta();
            Members = new List<string>();
        }
    }
}
