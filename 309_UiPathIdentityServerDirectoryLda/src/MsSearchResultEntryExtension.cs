/*
 * Converts LDAP search result entries into the directory data contracts: full users and groups, or
 * lighter summaries whose kind is chosen from objectClass. Each converter takes the domain from
 * the entry's distinguished name and passes it through the ConvertDomain callback; if that
 * callback fails, the converter returns null instead of an object. Identifiers and names join a
 * value with "@" and the converted domain. Attribute reads go through helpers that give null or an
 * empty array instead of failing on a missing key.
 */
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;

namespace UiPath.IdentityServer.Directory.LdapAD;
/// <summary>
/// Try-style domain mapping: returning false makes the converters drop the entry, and output is the
/// text appended after "@".
/// </summary>
public delegate bool ConvertDomain(string input, out string output);

public static class MsSearchResultEntryExtension
{
    /// <summary>
    /// In the summary, Domain keeps the unconverted value from the DN, while Identifier and
    /// IdentityName use the converted one; the group summary below follows the same pattern.
    /// </summary>
    public static DirectoryEntityInfo ToUserDirectoryEntityInfo(this SearchResultEntry entry, ConvertDomain convertDomain)
    {
        var domain = entry.DistinguishedName.GetDomainFromDN();
        if (!convertDomain(domain, out var convertedDomain))
        {
            return null;
        }

        return new DirectoryEntityInfo()
        {
            Source = "ldapad",
            Identifier = entry.SafeGetByteAttribute("objectSid").ConvertSidToStringSid() + "@" + convertedDomain,
            IdentityName = entry.SafeGetAttribute("sAMAccountName") + "@" + convertedDomain,
            DisplayName = entry.SafeGetAttribute("name"),
            Email = entry.SafeGetAttribute("mail"),
            Domain = domain,
            Type = DirectoryEntityType.User,
            ObjectType = "DirectoryUser"
        };
    }

    public static DirectoryEntityInfo ToGroupDirectoryEntityInfo(this SearchResultEntry entry, ConvertDomain convertDomain)
    {

        var domain = entry.DistinguishedName.GetDomainFromDN();
        if (!convertDomain(domain, out var convertedDomain))
        {
            return null;
        }

        return new DirectoryEntityInfo
        {
            Source = "ldapad",
            Domain = domain,
            Identifier = entry.SafeGetByteAttribute("objectSid").ConvertSidToStringSid() + "@" + convertedDomain,
            IdentityName = entry.SafeGetAttribute("sAMAccountName") + "@" + convertedDomain,
            DisplayName = entry.SafeGetAttribute("name"),
            Email = entry.SafeGetAttribute("mail"),
            Type = DirectoryEntityType.Group,
            ObjectType = "DirectoryGroup"
        };
    }

    /// <summary>
    /// Unlike the summaries, Domain here holds the converted domain, and Name is the account name
    /// plus "@" and that domain; AccountName keeps the bare sAMAccountName, which
    /// GetEntitiesMapWithRetryAsync matches against the requested ids.
    /// </summary>
    public static DirectoryUser ToDirectoryUser(this SearchResultEntry entry, ConvertDomain convertDomain)
    {

        var domain = entry.DistinguishedName.GetDomainFromDN();
        if (!convertDomain(domain, out var convertedDomain))
        {
            return null;
        }

        var samAccountName = entry.SafeGetAttribute("sAMAccountName");
        return new()
        {
            Source = "ldapad",
            Identifier = entry.SafeGetByteAttribute("objectSid").ConvertSidToStringSid() + "@" + convertedDomain,
            DisplayName = entry.SafeGetAttribute("name"),
            Email = entry.SafeGetAttribute("mail"),
            Name = samAccountName + "@" + convertedDomain,
            FirstName = entry.SafeGetAttribute("givenName"),
            LastName = entry.SafeGetAttribute("sn"),
            JobTitle = entry.SafeGetAttribute("title"),
            Department = entry.SafeGetAttribute("department"),
            City = entry.SafeGetAttribute("l"),
            CompanyName = entry.SafeGetAttribute("company"),
            AccountName = samAccountName,
            DistinguishedName = entry.DistinguishedName,
            Domain = convertedDomain,
            // duplicate to externalId
            ExternalId = entry.SafeGetByteAttribute("objectSid").ConvertSidToStringSid() + "@" + convertedDomain,
        };
    }

    /// <summary>
    /// Same shape as ToDirectoryUser, without the personal attributes and ExternalId.
    /// </summary>
    public static DirectoryGroup ToDirectoryGroup(this SearchResultEntry entry, ConvertDomain convertDomain)
    {
        var domain = entry.DistinguishedName.GetDomainFromDN();
        if (!convertDomain(domain, out var convertedDomain))
        {
            return null;
        }

        var samAccountName = entry.SafeGetAttribute("sAMAccountName");
        return new()
        {
            Source = "ldapad",
            Identifier = entry.SafeGetByteAttribute("objectSid").ConvertSidToStringSid() + "@" + convertedDomain,
            AccountName = samAccountName,
            DisplayName = entry.SafeGetAttribute("name"),
            Name = samAccountName + "@" + convertedDomain,
            Email = entry.SafeGetAttribute("mail"),
            DistinguishedName = entry.DistinguishedName,
            Domain = convertedDomain,
        };
    }

    /// <summary>
    /// Entries whose objectClass includes "group", in any letter case, become group summaries;
    /// every other entry becomes a user summary.
    /// </summary>
    public static DirectoryEntityInfo ToDirectoryEntityInfo(this SearchResultEntry ldapEntry, ConvertDomain convertDomain)
    {
        return !ldapEntry.IsGroup()
               ? ldapEntry.ToUserDirectoryEntityInfo(convertDomain)
               : ldapEntry.ToGroupDirectoryEntityInfo(convertDomain);
    }

    /// <summary>
    /// Reads objectClass without the guards the Safe helpers use, so the entry is expected to carry
    /// that attribute.
    /// </summary>
    private static bool IsGroup(this SearchResultEntry entry)
    {
        return entry.Attributes["objectClass"].GetValues(typeof(string))
            .Select(x => x.ToString())
            .Contains("group", System.StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A missing attribute yields null whether the indexer returns null or throws
    /// KeyNotFoundException; when the attribute is present, only its first value is returned.
    /// </summary>
    private static string SafeGetAttribute(this SearchResultEntry entry, string attributeKey)
    {
        try
        {
            return (string)entry.Attributes[attributeKey]?.GetValues(typeof(string))[0];
        }
        catch (KeyNotFoundException)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns an empty array when the lookup throws KeyNotFoundException but null when the indexer
    /// returns null, so ConvertSidToStringSid may receive either one.
    /// </summary>
    private static byte[] SafeGetByteAttribute(this SearchResultEntry entry, string attributeKey)
    {
        try
        {
            return (byte[])entry.Attributes[attributeKey]?.GetValues(typeof(byte[]))[0];
        }
        catch (KeyNotFoundException)
        {
            return [];
        }
    }

}
