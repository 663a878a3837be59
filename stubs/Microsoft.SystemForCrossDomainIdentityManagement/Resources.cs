// Stand-in for the SCIM 2.0 schema library (not served here): the core user and group resources and
// their attribute names (RFC 7643).
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Microsoft.SystemForCrossDomainIdentityManagement
{
    [DataContract]
    public abstract class Schematized
    {
        [DataMember(Name = "schemas", Order = 0)]
        public IEnumerable<string> Schemas { get; set; }
    }

    [DataContract]
    public abstract class Resource : Schematized
    {
        [DataMember(Name = "id", Order = 1, EmitDefaultValue = false)]
        public string Identifier { get; set; }

        [DataMember(Name = "externalId", EmitDefaultValue = false)]
        public string ExternalIdentifier { get; set; }
    }

    [DataContract]
    public abstract class TypedItem
    {
        [DataMember(Name = "primary", EmitDefaultValue = false)]
        public bool Primary { get; set; }
    }

    [DataContract]
    public abstract class TypedValue : TypedItem
    {
        [DataMember(Name = "value", EmitDefaultValue = false)]
        public string Value { get; set; }
    }

    [DataContract]
    public class ElectronicMailAddress : TypedValue
    {
    }

    [DataContract]
    public class Address : TypedItem
    {
        [DataMember(Name = "locality", EmitDefaultValue = false)]
        public string Locality { get; set; }
    }

    [DataContract]
    public class Name
    {
        [DataMember(Name = "familyName", EmitDefaultValue = false)]
        public string FamilyName { get; set; }

        [DataMember(Name = "givenName", EmitDefaultValue = false)]
        public string GivenName { get; set; }
    }

    [DataContract]
    public class ExtensionAttributeEnterpriseUser2
    {
        [DataMember(Name = "organization", EmitDefaultValue = false)]
        public string Organization { get; set; }

        [DataMember(Name = "department", EmitDefaultValue = false)]
        public string Department { get; set; }
    }

    [DataContract]
    public abstract class Core2UserBase : Resource
    {
        [DataMember(Name = "userName")]
        public string UserName { get; set; }

        [DataMember(Name = "displayName", EmitDefaultValue = false)]
        public string DisplayName { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public Name Name { get; set; }

        [DataMember(Name = "title", EmitDefaultValue = false)]
        public string Title { get; set; }

        [DataMember(Name = "department", EmitDefaultValue = false)]
        public string Department { get; set; }

        [DataMember(Name = "emails", EmitDefaultValue = false)]
        public IEnumerable<ElectronicMailAddress> ElectronicMailAddresses { get; set; }

        [DataMember(Name = "addresses", EmitDefaultValue = false)]
        public IEnumerable<Address> Addresses { get; set; }
    }

    [DataContract]
    public abstract class Core2EnterpriseUserBase : Core2UserBase
    {
        [DataMember(Name = "urn:ietf:params:scim:schemas:extension:enterprise:2.0:User", EmitDefaultValue = false)]
        public ExtensionAttributeEnterpriseUser2 EnterpriseExtension { get; set; }
    }

    [DataContract]
    public class Core2EnterpriseUser : Core2EnterpriseUserBase
    {
    }

    [DataContract]
    public abstract class Core2GroupBase : Resource
    {
        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// A page of a SCIM list response.
    /// </summary>
    [DataContract]
    public class QueryResponse<TResource> where TResource : Resource
    {
        [DataMember(Name = "totalResults")]
        public int TotalResults { get; set; }

        [DataMember(Name = "itemsPerPage")]
        public int ItemsPerPage { get; set; }

        [DataMember(Name = "Resources")]
        public IEnumerable<TResource> Resources { get; set; }
    }
}

namespace Microsoft.SystemForCrossDomainIdentityManagement.Protocol
{
    public static class ProtocolSchemaIdentifiers
    {
        public const string Version2ListResponse = "urn:ietf:params:scim:api:messages:2.0:ListResponse";
    }
}

namespace Microsoft.SystemForCrossDomainIdentityManagement.Schemas
{
    public static class SchemaIdentifiers
    {
        public const string Core2EnterpriseUser = "urn:ietf:params:scim:schemas:extension:enterprise:2.0:User";
    }
}
