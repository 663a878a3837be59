/*
 * Converts directory search results and account-management principals into directory DTOs, decides
 * which groups may be exposed, and wraps enumerations so that a failing item is logged and
 * skipped. Search results and principals take parallel paths: ToDirectoryObjectDto picks the group
 * or user mapping by objectClass, and IsAllowed keeps non-groups plus security groups that are not
 * built-in. Raw results are read through GetPropertyValue and GetSid, which look only at the first
 * value of an attribute.
 */
using Castle.Core.Logging;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Security.Principal;
using UiPath.Orchestrator.Core.DirectoryService;

namespace UiPath.Orchestrator.Core.ActiveDirectory
{
    internal static class ActiveDirectoryExtensions
    {
        public static T GetPropertyValue<T>(this SearchResult result, string property)
        {
            var values = result.Properties[property];

            // Returns default (null for strings, 0 for int) when the attribute is absent or its
            // first value is not a T; later values of a multi-valued attribute are ignored.
            return values.Count > 0 && values[0] is T value ? value : default;
        }

        public static string GetSid(this SearchResult result)
        {
            var items = result.Properties[ActiveDirectoryConstants.ObjectSid];

            // objectSid arrives as a byte array; it is converted to its S-1-... string form, and a
            // missing or non-binary value gives null.
            return items.Count > 0 && items[0] is byte[] bytes
                ? new SecurityIdentifier(bytes, 0).ToString()
                : null;
        }

        public static DirectoryObjectDto ToDirectoryObjectDto(this SearchResult result, string domain)
            => result.IsGroup()
                ? (DirectoryObjectDto)result.ToDirectoryGroupDto(domain)
                : result.ToDirectoryUserDto(domain);

        public static DirectoryUserDto ToDirectoryUserDto(this SearchResult result, string domain)
            => new DirectoryUserDto
            {
                Domain = domain,
                Identifier = result.GetSid(),
                IdentityName = result.GetPropertyValue<string>(ActiveDirectoryConstants.AccountName),
                FirstName = result.GetPropertyValue<string>(ActiveDirectoryConstants.FirstName),
                LastName = result.GetPropertyValue<string>(ActiveDirectoryConstants.LastName),
                Email = result.GetPropertyValue<string>(ActiveDirectoryConstants.EmailAddress)
            };

        public static DirectoryGroupDto ToDirectoryGroupDto(this SearchResult result, string domain)
            => new DirectoryGroupDto
            {
                Domain = domain,
                Identifier = result.GetSid(),
                IdentityName = result.GetPropertyValue<string>(ActiveDirectoryConstants.AccountName),
                Name = result.GetPropertyValue<string>(ActiveDirectoryConstants.Name)
            };

        public static bool IsGroup(this SearchResult result)
            => result.Properties[ActiveDirectoryConstants.ObjectClass].Contains(ActiveDirectoryConstants.GroupClass);

        public static GroupTypes GetGroupType(this SearchResult result)
        {
            // The attribute is read as a signed int and reinterpreted as unsigned, so -2147483646
            // becomes 2147483650; a missing attribute reads as 0.
            var value = (uint)result.GetPropertyValue<int>(ActiveDirectoryConstants.GroupType);

            // Enum.TryParse accepts any numeric string that fits the enum's underlying type, even
            // one matching no single named member, so combined flags come back unchanged; Unknown
            // results only when parsing fails.
            return Enum.TryParse(value.ToString(), out GroupTypes groupType) ? groupType : GroupTypes.Unknown;
        }

        public static bool IsAllowed(this SearchResult result)
        {
            // A flag counts only when all of its bits are set in source.
            bool HasFlag(GroupTypes source, GroupTypes flag) => (source & flag) == flag;

            if (!result.IsGroup())
            {
                // Users and any other non-group results always pass.
                return true;
            }

            var groupType = result.GetGroupType();

            // A group passes only if it has the Security flag and lacks the BuiltIn flag, so
            // distribution groups and built-in groups are filtered out.
            return !HasFlag(groupType, GroupTypes.BuiltIn) && HasFlag(groupType, GroupTypes.Security);
        }

        /// <summary>
        /// Mirrors the SearchResult overload but reads typed principal properties instead of raw
        /// attributes.
        /// </summary>
        public static DirectoryUserDto ToDirectoryUserDto(this UserPrincipal principal, string domain)
            => new DirectoryUserDto
            {
                Domain = domain,
                Identifier = principal.Sid.ToString(),
                IdentityName = principal.SamAccountName,
                FirstName = principal.GivenName,
                LastName = principal.Surname,
                Email = principal.EmailAddress
            };

        public static DirectoryGroupDto ToDirectoryGroupDto(this GroupPrincipal principal, string domain)
            => new DirectoryGroupDto
            {
                Domain = domain,
                Identifier = principal.Sid.ToString(),
                IdentityName = principal.SamAccountName,
                Name = principal.Name
            };

        public static bool IsAllowed(this GroupPrincipal principal)
            => principal != null &&
                principal.IsSecurityGroup == true &&
                !principal.Sid.ToString().StartsWith(ActiveDirectoryConstants.BuiltInSids, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Accepts any Principal, not only ComputerPrincipal.
        /// </summary>
        public static DirectoryMachineDto ToDirectoryMachineDto(this Principal principal, string domain)
            => new DirectoryMachineDto
            {
                Domain = domain,
                Identifier = principal.Sid.ToString(),
                IdentityName = principal.SamAccountName,
                Name = principal.Name
            };

        public static DomainDto ToDomainDto(this Domain domain, IDomainResolver resolver)
            => DomainDto.Create(domain.Name, resolver);

        /// <summary>
        /// Drives the enumerator by hand so that an exception thrown while reading Current is
        /// logged and that one item skipped; items that are not a T are dropped silently.
        /// Exceptions from MoveNext are not caught, and nothing runs until the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<T> AsSafeEnumerable<T>(this System.Collections.IEnumerable source, ILogger logger) where T : class
        {
            var enumerator = source.GetEnumerator();

            while (enumerator.MoveNext())
            {
                object item;

                try
                {
                    item = enumerator.Current;
                }
                catch (Exception ex)
                {
                    logger?.Error("An error occured while trying to safely select an item from source.", ex);

                    continue;
                }

                if (item is T typedItem)
                {
                    yield return typedItem;
                }
            }
        }

        /// <summary>
        /// Yields the items of source that are a TResult, dropping nulls and items of other types;
        /// exceptions raised by the source's own enumeration are not caught here.
        /// </summary>
        public static IEnumerable<TResult> AsSafeEnumerable<TSource, TResult>(this IEnumerable<TSource> source, ILogger logger) where TSource : class
        {
            foreach (var item in source)
            {
                TResult result = default;

                try
                {
                    result = item is TResult typedItem ? typedItem : default;
                }
                catch (Exception ex)
                {
                    logger?.Error("An error occured while trying to safely select an item from source.", ex);
                }

                if (result != null)
                {
                    yield return result;
                }
            }
        }
    }
}
