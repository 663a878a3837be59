/*
 * Data contracts that extend the SCIM core user and group schemas with the extra members the
 * adapter reads: a user's group list, each member's display text, and a group extension holding a
 * name and an additional id.
 */
namespace UiPath.IdentityServer.Directory.SCIM.Read;

using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using AutoMapper;
using Microsoft.SystemForCrossDomainIdentityManagement;
using Microsoft.SystemForCrossDomainIdentityManagement.Protocol;
using Newtonsoft.Json;
using UiPath.IdentityServer.Common.Extensions;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.Platform.Logging.Abstractions;
using User = Microsoft.SystemForCrossDomainIdentityManagement.Core2UserBase;
using Group = Microsoft.SystemForCrossDomainIdentityManagement.Core2GroupBase;

internal class Core2UserWithGroups : Core2UserBase
{
    [DataMember(Name = "groups", IsRequired = false, EmitDefaultValue = false)]
    public GroupMember[] Groups { get; set; } = [];
}

internal class GroupMember : TypedValue
{
    [DataMember(Name = "display", IsRequired = false, EmitDefaultValue = false)]
    public string Display { get; set; } = string.Empty;
}

public class ExtensionAttributes
{
    [DataMember(Name = "name", IsRequired = false, EmitDefaultValue = false)]
    public string Name { get; set; } = string.Empty;

    [DataMember(Name = "additionalId", IsRequired = false, EmitDefaultValue = false)]
    public string AdditionalId { get; set; } = string.Empty;
}

public class ExtendedCore2Group : Core2GroupBase
{
    /// <summary>
    /// The extension is serialized under this schema URN member name and must be set at
    /// construction; GetGroupMembershipAsync filters groups by its Name.
    /// </summary>
    [DataMember(Name = "urn:sap:cloud:scim:schemas:extension:custom:2.0:Group")]
    public required ExtensionAttributes ExtensionAttributes { get; set; }
}
