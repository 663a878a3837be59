/*
 * Converts raw directory data into the directory contracts. SearchResult helpers read attributes
 * by the names in ActiveDirectoryConstants, decide whether a result is a group and whether it may
 * be returned, and build DirectoryEntityInfo values. Principal helpers do the same for
 * GroupPrincipal and UserPrincipal, producing DirectoryGroup and DirectoryUser. Identifiers and
 * names get the domain appended through ActiveDirectoryHelper.AddDomainToName.
 */
using System.Collections.Immutable;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Directory.Active;

internal static class ActiveDirectoryExtensions
{

    /// <summary>
    /// Returns the attribute's first value when it is of type T, otherwise default, so a missing
    /// int attribute reads as 0, which GetGroupType turns into Unknown.
    /// </summary>
    public static T? GetPropertyValue<T>(this SearchResult result, string property)
    {
        var collection = result.Properties[property];
        return collection.Count == 0
            ? default
            : collection[0] is T val
                ? val
                : default;
    }

    public static DirectoryScope ToDirectoryDomain(this Domain domain, IDomainResolver resolver)
    {
        return DirectoryScope.Create(domain.Name, resolver);
    }

    /// <summary>
    /// Runs lazily: an error thrown while reading Current is logged and that item skipped, and
    /// items not of type T are dropped without logging, but an exception from MoveNext still
    /// reaches the caller.
    /// </summary>
    public static IEnumerable<T> AsSafeEnumerable<T>(this System.Collections.IEnumerable source, IUiPathLogger? logger)
        where T : class
    {
        var enumerator = source.GetEnumerator();
        while (enumerator.MoveNext())
        {
            object? current;
            try
            {
                current = enumerator.Current;
            }
            catch (Exception exception)
            {
                logger?.LogError(exception, "An error occured while trying to safely select an item from source.");
                continue;
            }

            if (current is T instance)
            {
                yield return instance;
            }
        }
    }

    /// <summary>
    /// BUILTIN Windows groups are excluded; only Active Directory groups of type security are allowed.
    /// </summary>
    public static bool IsAllowed(this SearchResult result)
    {
        // Because && binds tighter than ||, any non-group passes, and a group passes only with
        // Security set and BuiltIn clear.
        return result.IsGroup() == false ||
               result.GetGroupType().HasFlag(GroupTypes.BuiltIn) == false &&
               result.GetGroupType().HasFlag(GroupTypes.Security);
    }
    public static bool IsGroup(this SearchResult result)
        => result.Properties[ActiveDirectoryConstants.ObjectClass].Contains(ActiveDirectoryConstants.GroupClass);

    public static GroupTypes GetGroupType(this SearchResult result)
    {
        // groupType arrives as a signed int, and the uint cast keeps bit 31 as a positive value
        // that lines up with Security. Example: -2147483646 becomes 2147483650, which parses to
        // Security | Global. Enum.TryParse accepts any numeric string, so undefined bits are kept
        // too.
        var val = (uint)result.GetPropertyValue<int>(ActiveDirectoryConstants.GroupType);
        return Enum.TryParse<GroupTypes>(val.ToString(), out var res) ? res : GroupTypes.Unknown;
    }

    public static DirectoryEntityInfo ToDirectoryEntityInfo(this SearchResult result, string domain)
    {
        return result.IsGroup() ? result.ConvertDirectoryGroup(domain) : result.ConvertDirectoryUser(domain);
    }

    public static DirectoryEntityInfo ConvertDirectoryUser(this SearchResult result, string domain)
    {
        // Identifier is the SID and IdentityName the sAMAccountName, each written as name@domain.
        // DisplayName joins the given name and surname with a space, so when both are missing it
        // is a single space, and a missing mail becomes an empty string.
        return new DirectoryEntityInfo
        {
            Source = "ad",
            Identifier =
                ActiveDirectoryHelper.AddDomainToName(domain, result.GetSid()!),
            IdentityName =
                ActiveDirectoryHelper.AddDomainToName(domain,
                    result.GetPropertyValue<string>(ActiveDirectoryConstants.AccountName)!),
            DisplayName = result.GetPropertyValue<string>(ActiveDirectoryConstants.FirstName) + " " +
                          result.GetPropertyValue<string>(ActiveDirectoryConstants.LastName),
            Email = result.GetPropertyValue<string>(ActiveDirectoryConstants.EmailAddress) ?? string.Empty,
            Domain = domain,
            Type = DirectoryEntityType.User,
            ObjectType = nameof(DirectoryUser)
        };
    }

    public static DirectoryEntityInfo ConvertDirectoryGroup(this SearchResult result, string domain)
    {
        // Unlike the user conversion, DisplayName comes from the name attribute and Email is left
        // unset.
        return new DirectoryEntityInfo
        {
            Source = "ad",
            Domain = domain,
            Identifier =
                ActiveDirectoryHelper.AddDomainToName(domain, result.GetSid()!),
            IdentityName =
                ActiveDirectoryHelper.AddDomainToName(domain,
                    result.GetPropertyValue<string>(ActiveDirectoryConstants.AccountName)!),
            DisplayName = result.GetPropertyValue<string>(ActiveDirectoryConstants.Name),
            Type = DirectoryEntityType.Group,
            ObjectType = nameof(DirectoryGroup)
        };
    }

    public static string? GetSid(this SearchResult result)
    {
        var collection = result.Properties[ActiveDirectoryConstants.ObjectSid];
        // objectSid is stored as bytes, and SecurityIdentifier renders it in its S-1-... text
        // form. An absent or non-binary value yields null.
        return collection.Count > 0 && collection[0] is byte[] rawsid
            ? new SecurityIdentifier(rawsid, 0).ToString()
            : null;
    }

    /// <summary>
    /// Rejects null principals and non-security groups, as well as groups whose SID begins with the
    /// BuiltInSids prefix.
    /// </summary>
    public static bool IsAllowed(this GroupPrincipal? principal)
        => principal?.IsSecurityGroup == true
           && !principal.Sid.ToString().StartsWith(ActiveDirectoryConstants.BuiltInSids, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// DisplayName here is the sAMAccountName, while Name carries the principal's Name with the
    /// domain appended.
    /// </summary>
    public static DirectoryGroup ToDirectoryGroupDto(this GroupPrincipal principal, string domain) =>
        new()
        {
            Source = "ad",
            Domain = domain,
            Identifier = ActiveDirectoryHelper.AddDomainToName(domain, principal.Sid.ToString()),
            DisplayName = principal.SamAccountName,
            Name = ActiveDirectoryHelper.AddDomainToName(domain, principal.Name),
            Email = principal.GetEmail()
        };

    /// <summary>
    /// Name and DisplayName both come from sAMAccountName, and only Name gets the domain appended.
    /// </summary>
    public static DirectoryUser ToDirectoryUserDto(this UserPrincipal principal,
        string domain) =>
        new()
        {
            Source = "ad",
            Domain = domain,
            Identifier = ActiveDirectoryHelper.AddDomainToName(domain, principal.Sid.ToString()),
            Name = ActiveDirectoryHelper.AddDomainToName(domain, principal.SamAccountName),
            DisplayName = principal.SamAccountName,
            FirstName = principal.GivenName,
            LastName = principal.Surname,
            Email = principal.EmailAddress
        };

    public static string GetEmail(this GroupPrincipal principal)
    {
        var email = string.Empty;
        // Reads the first mail value from the underlying DirectoryEntry. Any exception, or a
        // missing value, leaves the result as an empty string, so callers never get null.
        try
        {
            if (principal?.GetUnderlyingObject() is DirectoryEntry groupEntry && groupEntry.Properties?.Contains("mail") ==
                true)
            {
                var properties = groupEntry.Properties["mail"];
                if (properties?.Count > 0)
                {
                    email = properties[0]?.ToString() ?? string.Empty;
                }
            }
        }
        catch (Exception)
        {
        }

        return email;
    }
}
