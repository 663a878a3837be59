/*
 * Models a domain as a JSON payload and converts its two enum types to and from wire strings.
 * DomainInfo holds service-account credentials, a name, a required type and an optional status
 * under camelCase JSON keys. The two partial extension classes map each DomainInfoStatus and
 * DomainType member to its string and back. Their nullable overloads pass null straight through
 * and otherwise delegate to the switch overloads.
 */
using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents a Domain
    /// </summary>
    public partial class DomainInfo
    {
        /// <summary>
        /// Initializes a new instance of the DomainInfo class.
        /// </summary>
        public DomainInfo() { }

        /// <summary>
        /// Initializes a new instance of the DomainInfo class.
        /// </summary>
        public DomainInfo(string domainName, DomainType domainType, string username = default(string), string password = default(string), DomainInfoStatus? domainInfoStatus = default(DomainInfoStatus?))
        {
            // Arguments are stored as given, with no null or empty check on domainName; username,
            // password and status stay null when omitted.
            Username = username;
            Password = password;
            DomainName = domainName;
            // Unlike DomainInfoStatus this property is not nullable, so an instance built with the
            // parameterless constructor holds OnPremActiveDirectory (0) until it is assigned.
            DomainType = domainType;
            DomainInfoStatus = domainInfoStatus;
        }

        /// <summary>
        /// For OnPrem AD, service account username
        /// </summary>
        [JsonProperty(PropertyName = "username")]
        public string Username { get; set; }

        /// <summary>
        /// For OnPrem AD, service account password
        /// </summary>
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }

        /// <summary>
        /// Domain name defined by the user
        /// </summary>
        [JsonProperty(PropertyName = "domainName")]
        public string DomainName { get; set; }

        /// <summary>
        /// Domain type (AAD or OnPrem AD). Possible values include:
        /// 'OnPremActiveDirectory', 'AzureActiveDirectory',
        /// 'AzureActiveDirectoryDomainService'
        /// </summary>
        [JsonProperty(PropertyName = "domainType")]
        public DomainType DomainType { get; set; }

        /// <summary>
        /// Current domain status. Possible values include: 'Pending',
        /// 'Verified', 'Faulted'
        /// </summary>
        [JsonProperty(PropertyName = "domainInfoStatus")]
        public DomainInfoStatus? DomainInfoStatus { get; set; }
    }
    internal static partial class DomainInfoStatusEnumExtension
    {
        internal static string ToSerializedValue(this DomainInfoStatus? value)
        {
            // A null status yields null; otherwise the value is unwrapped and passed to the switch
            // overload, so Verified becomes "Verified".
            return value == null ? null : ((DomainInfoStatus)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this DomainInfoStatus value)
        {
            switch( value )
            {
                case DomainInfoStatus.Pending:
                    return "Pending";
                case DomainInfoStatus.Verified:
                    return "Verified";
                case DomainInfoStatus.Faulted:
                    return "Faulted";
                    // Any value outside the three named members, such as (DomainInfoStatus)5 from
                    // a cast, falls through to here and returns null rather than a number string.
                    default : return null;
            }
        }

        internal static DomainInfoStatus? ParseDomainInfoStatus(this string value)
        {
            // Matching is exact and case-sensitive, so "verified" or a null string returns null
            // and callers must check HasValue.
            switch( value )
            {
                case "Pending":
                    return DomainInfoStatus.Pending;
                case "Verified":
                    return DomainInfoStatus.Verified;
                case "Faulted":
                    return DomainInfoStatus.Faulted;
                default: return default(DomainInfoStatus?);
            }
        }
    }

    internal static partial class DomainTypeEnumExtension
    {
        internal static string ToSerializedValue(this DomainType? value)
        {
            // Same null pass-through as the status overload; for example, AzureActiveDirectory
            // serializes to "AzureActiveDirectory".
            return value == null ? null : ((DomainType)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this DomainType value)
        {
            switch( value )
            {
                case DomainType.OnPremActiveDirectory:
                    return "OnPremActiveDirectory";
                case DomainType.AzureActiveDirectory:
                    return "AzureActiveDirectory";
                case DomainType.AzureActiveDirectoryDomainService:
                    return "AzureActiveDirectoryDomainService";
                    // An unnamed numeric value, for example (DomainType)3, returns null.
                    default : return null;
            }
        }

        internal static DomainType? ParseDomainType(this string value)
        {
            // These strings are the exact inverse of the switch above, so parsing the serialized
            // form of any named member returns that member.
            switch( value )
            {
                case "OnPremActiveDirectory":
                    return DomainType.OnPremActiveDirectory;
                case "AzureActiveDirectory":
                    return DomainType.AzureActiveDirectory;
                case "AzureActiveDirectoryDomainService":
                    return DomainType.AzureActiveDirectoryDomainService;
                default: return default(DomainType?);
            }
        }
    }
}
