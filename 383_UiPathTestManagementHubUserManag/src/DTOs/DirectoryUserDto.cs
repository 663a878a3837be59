/*
 * Describes a user or group as returned by a directory, with camelCase JSON keys. The object type
 * is written and read as its enum name through StringEnumConverter rather than as a number.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UserType = UiPath.Platform.Rbac.Enums.IdentityObjectType;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

public sealed class DirectoryUserDto : IEquatable<DirectoryUserDto>
{
    [JsonProperty("localIdentifier")]
    public Guid LocalIdentifier { get; set; }

    [JsonProperty("identifier")]
    public Guid Identifier { get; set; }

    [JsonProperty("identityName")]
    public string IdentityName { get; set; }

    [JsonProperty("objectType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public UserType ObjectType { get; set; }

    [JsonProperty("source")]
    public string Source { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("displayName")]
    public string DisplayName { get; set; }

    [JsonProperty("firstName")]
    public string FirstName { get; set; }

    [JsonProperty("lastName")]
    public string LastName { get; set; }

    /// <summary>
    /// Identity rests on Identifier alone: two instances with the same Identifier but a different
    /// LocalIdentifier or name are equal, and GetHashCode agrees, so a HashSet keeps only the
    /// first.
    /// </summary>
    public bool Equals(DirectoryUserDto other) => ReferenceEquals(this, other) || (other is not null && Identifier.Equals(other.Identifier));

    public override int GetHashCode() => Identifier.GetHashCode();
}
