/*
 * Maps a domain's DNS name to its NetBIOS name over LDAP. It reads the domain's distinguished name
 * and, from RootDSE, the configuration naming context, then searches the Partitions container
 * under it for the crossRef whose ncName equals that distinguished name. Any failure is logged and
 * yields null, as does a missing crossRef.
 */
using Castle.Core.Logging;
using System;
using System.DirectoryServices;
using System.Text;
using UiPath.Orchestrator.Core.DirectoryService;
using static UiPath.Orchestrator.Core.ActiveDirectory.ActiveDirectoryExtensions;

namespace UiPath.Orchestrator.Core.ActiveDirectory
{
    public class LdapDomainResolver : IDomainResolver
    {
        private readonly ILogger _logger;

        public LdapDomainResolver(ILogger logger)
        {
            _logger = logger;
        }

        public string Resolve(string name)
        {
            // Each read binds a new DirectoryEntry and disposes it afterwards; a missing property
            // gives null.
            string GetPropertyFromEntry(string entryPath, string propertyName)
            {
                using var entry = new DirectoryEntry(entryPath);

                return entry.Properties[propertyName].Value?.ToString();
            }

            try
            {
                var dnName = GetPropertyFromEntry($"LDAP://{name}", "distinguishedName");

                // RootDSE on the same server gives the configuration partition, which holds the
                // crossRef objects searched below.
                var configurationNamingContext = GetPropertyFromEntry($"LDAP://{name}/RootDSE", "configurationNamingContext");

                using var crossRefs = new DirectoryEntry($"LDAP://cn=Partitions,{configurationNamingContext}");

                using var searcher = new DirectorySearcher(crossRefs);

                // The distinguished name is escaped so that parentheses, asterisks and backslashes
                // in it are matched literally and cannot change the filter's structure.
                searcher.Filter = $"(&(objectCategory=crossRef)(ncName={EscapeFilterValue(dnName)}))";
                searcher.SearchScope = SearchScope.Subtree;
                searcher.PropertiesToLoad.Add("nETBIOSName");

                var searchResult = searcher.FindOne();

                // Null when no crossRef matches the filter.
                return searchResult?.GetPropertyValue<string>("nETBIOSName");
            }
            catch (Exception ex)
            {
                _logger.Error("Error resolving domain '" + name + "'", ex);

                return null;
            }
        }

        /// <summary>
        /// Replaces each filter special character with a backslash and its two-digit hex code, so
        /// a(b) becomes a\28b\29; a null value is returned as null.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (value == null)
            {
                return null;
            }

            var builder = new StringBuilder(value.Length);

            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\': builder.Append("\\5c"); break;
                    case '*': builder.Append("\\2a"); break;
                    case '(': builder.Append("\\28"); break;
                    case ')': builder.Append("\\29"); break;
                    case '\0': builder.Append("\\00"); break;
                    default: builder.Append(c); break;
                }
            }

            return builder.ToString();
        }
    }
}
