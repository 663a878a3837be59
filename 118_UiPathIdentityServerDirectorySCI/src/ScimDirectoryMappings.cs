/*
 * Converts SCIM resources into the directory's own types, either as full users and groups or as
 * lighter entity-info records. The two public generic entry points dispatch on the runtime type of
 * the resource to private per-type overloads, and any other Resource subtype throws
 * NotSupportedException. User conversions first fill fields from standard SCIM attributes. The
 * attribute mapper then overrides chosen fields with values from the user's extended-schema
 * dictionary, looked up by the attribute names the mapper holds.
 */
using System;
using System.Linq;
using Microsoft.SystemForCrossDomainIdentityManagement;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.DataContracts;

namespace UiPath.IdentityServer.Directory.SCIM.Read
{
    internal static class ScimDirectoryMappings
    {
        /// <summary>
        /// The switch matches on the runtime type, so a value typed only as Resource still reaches
        /// the right overload, while the exception message names the static type T.
        /// </summary>
        public static DirectoryEntity ToDirectoryEntity<T>(this T @object, string source, DirectoryProvisioningAttributeMapper mapper) where T : Resource
        {
            switch (@object)
            {
                case ExtendedCore2Group scimGroup:
                    return scimGroup.ToDirectoryGroup(source);
                case Core2UserExtendedSchema scimUser:
                    return scimUser.ToDirectoryUser(source, mapper);
                default:
                    throw new NotSupportedException($"DirectoryObject of type {typeof(T).Name} not supported for conversion to DirectoryEntity");
            }
        }

        /// <summary>
        /// Same runtime-type dispatch as ToDirectoryEntity, but it builds entity-info records and
        /// passes the mapper only to the user case.
        /// </summary>
        public static DirectoryEntityInfo ToDirectoryEntityInfo<T>(this T @object, string source, DirectoryProvisioningAttributeMapper mapper) where T : Resource
        {
            switch (@object)
            {
                case Core2UserExtendedSchema scimUser:
                    return scimUser.ToDirectoryEntityInfo(source, mapper);
                case ExtendedCore2Group scimGroup:
                    return scimGroup.ToDirectoryEntityInfo(source);
                default:
                    throw new NotSupportedException($"DirectoryObject of type {typeof(T).Name} not supported for conversion to DirectoryEntityInfo");
            }
        }

        private static DirectoryEntityInfo ToDirectoryEntityInfo(this Core2UserExtendedSchema scimUser, string source, DirectoryProvisioningAttributeMapper mapper)
        {
            // An empty, null or "None" display name (any case) falls back to given and family
            // names joined by a space, e.g. "A" and "B" give "A B". With no Name at all this
            // yields a single space. Email is the first address marked primary, or null.
            var directoryUser = new DirectoryEntityInfo()
            {
                Source = source,
                Identifier = scimUser.Identifier,
                Type = DirectoryEntityType.User,
                IdentityName = scimUser.Identifier,
                DisplayName =
                      string.IsNullOrEmpty(scimUser.DisplayName) || scimUser.DisplayName.Equals("None", StringComparison.OrdinalIgnoreCase)
                          ? scimUser.Name?.GivenName + " " + scimUser.Name?.FamilyName
                          : scimUser.DisplayName,

                Email = scimUser.ElectronicMailAddresses?.FirstOrDefault(e => e.Primary)?.Value,
                ObjectType = nameof(DirectoryUser),
            };

            // Without a mapper or any extended values, the standard-attribute result is returned
            // unchanged; only the display name can be overridden here.
            if (mapper is null || scimUser.ExtendedSchemaValues is null || !scimUser.ExtendedSchemaValues.Any())
                return directoryUser;

            // A null mapper name is replaced by an empty key rather than passed as the lookup key.
            // A matching entry whose value is null sets DisplayName to null, discarding the
            // fallback.
            if (scimUser.ExtendedSchemaValues.TryGetValue(mapper.DisplayName ?? "", out var displayName))
                directoryUser.DisplayName = displayName?.ToString();

            return directoryUser;
        }

        /// <summary>
        /// Identifier and identity name come from ExtensionAttributes.Name, not the SCIM id, so
        /// ExtensionAttributes must be set.
        /// </summary>
        private static DirectoryEntityInfo ToDirectoryEntityInfo(this ExtendedCore2Group group, string source)
        {
           return new DirectoryEntityInfo()
            {
                Source = source,
                Identifier = group.ExtensionAttributes.Name,
                Type = DirectoryEntityType.Group,
                IdentityName = group.ExtensionAttributes.Name,
                DisplayName = group.DisplayName,
                ObjectType = nameof(DirectoryGroup)
            };
        }

        /// <summary>
        /// Name and DisplayName are both taken from the group's display name.
        /// </summary>
        private static DirectoryGroup ToDirectoryGroup(this ExtendedCore2Group group, string source)
        {
            return new DirectoryGroup
            {
                Source = source,
                Identifier = group.ExtensionAttributes.Name,
                Name = group.DisplayName,
                DisplayName = group.DisplayName,
            };
        }

        /// <summary>
        /// Department prefers the core attribute over the enterprise extension. City is the
        /// locality of the first primary address. Display name uses the same fallback as the
        /// entity-info overload.
        /// </summary>
        private static DirectoryUser ToDirectoryUser(this Core2UserExtendedSchema scimUser, string source, DirectoryProvisioningAttributeMapper mapper)
        {
            var directoryUser = new DirectoryUser()
            {
                Source = source,
                Identifier = scimUser.Identifier,
                Name = scimUser.UserName,
                DisplayName =
                    string.IsNullOrEmpty(scimUser.DisplayName) || scimUser.DisplayName.Equals("None", StringComparison.OrdinalIgnoreCase)
                        ? scimUser.Name?.GivenName + " " + scimUser.Name?.FamilyName
                        : scimUser.DisplayName,

                FirstName = scimUser.Name?.GivenName,
                LastName = scimUser.Name?.FamilyName,
                Email = scimUser.ElectronicMailAddresses?.FirstOrDefault(e => e.Primary)?.Value,
                JobTitle = scimUser.Title,
                Department = scimUser.Department ?? scimUser.EnterpriseExtension?.Department,
                City = scimUser.Addresses?.FirstOrDefault(e => e.Primary)?.Locality,
                CompanyName = scimUser.EnterpriseExtension?.Organization,
                ExternalId = scimUser.ExternalIdentifier,
            };      

            // Each override below is independent and applies whenever its mapped key is present.
            if (mapper is null || scimUser.ExtendedSchemaValues is null || !scimUser.ExtendedSchemaValues.Any())
                return directoryUser;

            // A present key with a null value clears the field rather than keeping the standard
            // value.
            if (scimUser.ExtendedSchemaValues.TryGetValue(mapper.FirstName ?? "", out var firstName))
                directoryUser.FirstName = firstName?.ToString();

            if (scimUser.ExtendedSchemaValues.TryGetValue(mapper.LastName ?? "", out var lastName))
                directoryUser.LastName = lastName?.ToString();

            if (scimUser.ExtendedSchemaValues.TryGetValue(mapper.DisplayName ?? "", out var displayName))
                directoryUser.DisplayName = displayName?.ToString();

            if (scimUser.ExtendedSchemaValues.TryGetValue(mapper.Department ?? "", out var department))
                directoryUser.Department = department?.ToString();

            if (scimUser.ExtendedSchemaValues.TryGetValue(mapper.CompanyName ?? "", out var companyName))
                directoryUser.CompanyName = companyName?.ToString();

            if (scimUser.ExtendedSchemaValues.TryGetValue(mapper.City ?? "", out var city))
                directoryUser.City = city?.ToString();

            if (scimUser.ExtendedSchemaValues.TryGetValue(mapper.JobTitle ?? "", out var jobTitle))
                directoryUser.JobTitle = jobTitle?.ToString();

            // Unlike the other overrides, a null extended value leaves the standard user name in
            // place.
            if (scimUser.ExtendedSchemaValues.TryGetValue(mapper.UserName ?? "", out var userName))
                directoryUser.Name = userName?.ToString() ?? directoryUser.Name;

            return directoryUser;
        }
    }
}
