/*
 * Holds separate attribute mapping lists for users and groups as public fields, which stay null
 * until they are assigned or deserialized.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Identity;
using Newtonsoft.Json;
using UiPath.IdentityServer.Directory.Azure;

namespace UiPath.IdentityServer.Directory.SCIM
{
    public class ScimExternalConfiguration
	{
		public List<ScimAttributeMapping> UserMappings;
		public List<ScimAttributeMapping> GroupMappings;
	}
}
