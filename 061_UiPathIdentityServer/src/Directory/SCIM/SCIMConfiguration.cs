/*
 * Adds a partition number, defaulting to 0, to the external user and group attribute mappings.
 */
using Microsoft.AspNetCore.Identity;
using Newtonsoft.Json;
using UiPath.IdentityServer.Directory.Azure;

namespace UiPath.IdentityServer.Directory.SCIM
{
    public class ScimConfiguration : ScimExternalConfiguration
    {
        public int PartitionId { get; set; } = 0;
    }
}
