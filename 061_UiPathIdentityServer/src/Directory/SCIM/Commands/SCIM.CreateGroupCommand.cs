/*
 * Models the body of a SCIM group creation request; it has no JSON attributes, so properties bind
 * by their own names, which Newtonsoft.Json matches case-insensitively by default.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;

namespace UiPath.IdentityServer.Directory.SCIM.Commands
{
    public class MetaGroup
    {
        public string ResourceType { get; set; }
    }

    public class CreateGroupCommandSCIM
    {
        public List<string> Schemas { get; set; }

        public string ExternalId { get; set; }

        public string DisplayName { get; set; }

        public MetaGroup Meta { get; set; }
    }
}
