/*
 * Names the side a tenant plays in a migration and converts it to and from JSON text. The
 * ITenantMigration operations take this type as their role argument. StringEnumConverter
 * serializes it as "Source" or "Destination", and the extensions give the same mapping with null
 * for unknown input.
 */
using System.Runtime;
using System.Runtime.Serialization;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for TenantMigrationRole.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TenantMigrationRole
    {
        [EnumMember(Value = "Source")]
        Source = 0,
        [EnumMember(Value = "Destination")]
        Destination = 1
    }
    internal static partial class TenantMigrationRoleEnumExtension
    {
        internal static string ToSerializedValue(this TenantMigrationRole? value)
        {
            // A null role gives null; otherwise the switch overload supplies the string.
            return value == null ? null : ((TenantMigrationRole)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this TenantMigrationRole value)
        {
            switch( value )
            {
                case TenantMigrationRole.Source:
                    return "Source";
                case TenantMigrationRole.Destination:
                    return "Destination";
                    // An undefined value such as (TenantMigrationRole)2 returns null.
                    default : return null;
            }
        }

        internal static TenantMigrationRole? ParseTenantMigrationRole(this string value)
        {
            // Matching is exact and case-sensitive, so "source" returns null.
            switch( value )
            {
                case "Source":
                    return TenantMigrationRole.Source;
                case "Destination":
                    return TenantMigrationRole.Destination;
                default: return default(TenantMigrationRole?);
            }
        }
    }
}
