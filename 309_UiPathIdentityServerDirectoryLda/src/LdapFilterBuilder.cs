/*
 * Builds LDAP filter strings for finding users and groups by prefix, by objectSid or by
 * sAMAccountName. Every caller-supplied value passes through EscapeLdapSearchFilter before it goes
 * into the filter. Filters that cover users also carry DisabledUserFilter, which uses the
 * bitwise-AND matching rule to exclude entries with flag 2 set in userAccountControl.
 * BuildObjectCategoryFilter maps an entity type to its category clause and says whether that
 * exclusion applies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Extensions;

namespace UiPath.IdentityServer.Directory.LdapAD
{
    /// <summary>
    /// Utility class to build various LDAP filters
    /// </summary>
    public static class LdapFilterBuilder
    {
        /// <summary>
        /// The input is escaped before it is put into the filter.
        /// </summary>
        public static string BuildSearchFilter(string input, DirectorySourceFilter filter)
        {
            // Escaping comes first so that characters such as '*' or '(' in the input match
            // literally instead of changing the filter; only the appended '*' acts as a wildcard.
            input = input.EscapeLdapSearchFilter();

            // With both flags set, an entry of either category matches if any of five attributes
            // starts with the input; e.g. "jo" yields
            // (sAMAccountName=jo*)(name=jo*)(givenName=jo*)(sn=jo*)(mail=jo*). The disabled-user
            // clause is applied to the whole result.
            if (filter.HasFlag(DirectorySourceFilter.Group) && filter.HasFlag(DirectorySourceFilter.User))
            {
                return $"(&(|{GroupCategoryFilter}{UserCategoryFilter})(|" +
                    $"(sAMAccountName={input}*)" +
                    $"(name={input}*)" +
                    $"(givenName={input}*)" +
                    $"(sn={input}*)" +
                    $"(mail={input}*)" +
                    $")" + DisabledUserFilter + $")";
            }
            else if(filter.HasFlag(DirectorySourceFilter.Group))
            {
                // Groups are matched only on sAMAccountName and name, and no disabled clause is
                // added.
                return $"(&{GroupCategoryFilter}(|" +
                    $"(sAMAccountName={input}*)" +
                    $"(name={input}*)" +
                    $"))";
            }
            else if (filter.HasFlag(DirectorySourceFilter.User))
            {
                // Users are matched on sAMAccountName, givenName, sn and mail, with disabled
                // accounts excluded.
                return $"(&{UserCategoryFilter}(|" +
                    $"(sAMAccountName={input}*)" +
                    $"(givenName={input}*)" +
                    $"(sn={input}*)" +
                    $"(mail={input}*)" +
                    $")" + DisabledUserFilter + $")";
            }
            // When neither flag is set, the result is an empty string, not a filter.
            return string.Empty;
        }

        /// <summary>
        /// Exact match on objectSid using the escaped id, e.g.
        /// "(&amp;(objectCategory=group)(objectSid=S-1-5-21-1-2-3-500))" for a group.
        /// </summary>
        public static string BuildResolveByEntityIdFilter(string entityId, DirectoryEntityType entityType)
        {
            var objCategory = BuildObjectCategoryFilter(entityType, out var isUserType);

            return $"(&{objCategory}(objectSid={entityId.EscapeLdapSearchFilter()}){(isUserType ? DisabledUserFilter : string.Empty)})";
        }

        public static string BuildResolveByEntityNameFilter(string entityName, DirectoryEntityType entityType)
        {
            var objCategory = BuildObjectCategoryFilter(entityType, out var isUserType);

            return $"(&{objCategory}(sAMAccountName={entityName.EscapeLdapSearchFilter()}){ (isUserType ? DisabledUserFilter : string.Empty)})";
        }

        /// <summary>
        /// Builds an OR of exact sAMAccountName matches, e.g. users a and b give "(&amp;" + user
        /// category + "(|(sAMAccountName=a)(sAMAccountName=b))" + disabled clause + ")". An empty
        /// sequence leaves the OR as "(|)".
        /// </summary>
        public static string BuildBulkResolveByEntityNameFilter(IEnumerable<string> userIdentifiers, DirectoryEntityType entityType)
        {
            var objCategory = BuildObjectCategoryFilter(entityType, out var isUserType);
            var builder = new StringBuilder("(&" + objCategory + "(|");

            foreach (var userIdentifier in userIdentifiers)
            {
                builder.Append($"(sAMAccountName={userIdentifier.EscapeLdapSearchFilter()})");
            }

            builder.Append(")" + (isUserType ? DisabledUserFilter : string.Empty) + ")");

            return builder.ToString();
        }

        /// <summary>
        /// Accepts only User and Group and throws ArgumentException for any other type; isUserType
        /// is true only for User.
        /// </summary>
        private static string BuildObjectCategoryFilter(DirectoryEntityType entityType, out bool isUserType)
        {
            isUserType = false;
            string objCategory;
            switch (entityType)
            {
                case DirectoryEntityType.User:
                    objCategory = UserCategoryFilter;
                    isUserType = true;
                    break;
                case DirectoryEntityType.Group:
                    objCategory = GroupCategoryFilter;
                    break;
                default:
                    throw new ArgumentException($"DirectoryEntityType: {entityType} is not supported.");
            }
            return objCategory;
        }

        /// <summary>
        /// The three clauses are static and not readonly, so every filter built after a change
        /// would pick up the new value.
        /// </summary>
        static string DisabledUserFilter = "(!(userAccountControl:1.2.840.113556.1.4.803:=2))";
        static string UserCategoryFilter = "(&(objectCategory=person)(objectClass=user))";
        static string GroupCategoryFilter = "(objectCategory=group)";
    }
}
