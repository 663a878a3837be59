/*
 * Lists the domains reachable through two-way trusts and opens principal, domain and forest
 * lookups by name. The trust lists end in ToList, so the logged-and-skipped enumeration runs
 * inside each method rather than later in the caller. Each principal lookup returns a
 * PrincipalWrapper built from a domain name and a delegate that runs FindByIdentity against the
 * PrincipalContext it is given.
 */
using Castle.Core.Logging;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using UiPath.Orchestrator.Core.DirectoryService;

namespace UiPath.Orchestrator.Core.ActiveDirectory
{
    public static class ActiveDirectoryHelper
    {
        /// <summary>
        /// Only trusts of this domain that run in both directions count; one-way trusts are
        /// dropped.
        /// </summary>
        public static IEnumerable<string> GetTrustedDomainNames(Domain domain, ILogger logger)
            => domain.GetAllTrustRelationships()
                .AsSafeEnumerable<TrustRelationshipInformation>(logger)
                .Where(t => t.TrustDirection == TrustDirection.Bidirectional)
                .Select(t => t.TargetName)
                .ToList();

        /// <summary>
        /// Follows each two-way forest trust to the trusted forest and returns the names of all its
        /// domains; a forest that cannot be opened is logged and adds no names.
        /// </summary>
        public static IEnumerable<string> GetTrustedForestDomainNames(Domain domain, ILogger logger)
            => domain.Forest.GetAllTrustRelationships()
                .AsSafeEnumerable<TrustRelationshipInformation>(logger)
                .Where(t => t.TrustDirection == TrustDirection.Bidirectional)
                .Select(t => t.TargetName)
                .SelectMany(domainName =>
                {
                    try
                    {
                        // The catch covers opening the forest and reading its Domains collection;
                        // the per-domain reads run later, inside SelectMany, where
                        // AsSafeEnumerable logs and skips failing items.
                        using var forest = GetForest(domainName);

                        return forest.Domains
                            .AsSafeEnumerable<Domain>(logger)
                            .Select(d => d.Name);
                    }
                    catch (System.Exception ex)
                    {
                        logger?.Error($"Could not retrieve '{domainName}' forest.", ex);

                        return Enumerable.Empty<string>();
                    }
                })
                .ToList();

        /// <summary>
        /// The by-SID and by-SAM lookups differ only in IdentityType; each passes the domain name
        /// to the wrapper together with the search to run.
        /// </summary>
        public static PrincipalWrapper<GroupPrincipal> GetGroupBySid(string domain, string sid)
            => new PrincipalWrapper<GroupPrincipal>(domain, context => GroupPrincipal.FindByIdentity(context, IdentityType.Sid, sid));

        public static PrincipalWrapper<GroupPrincipal> GetGroupBySam(string domain, string samAccountName)
            => new PrincipalWrapper<GroupPrincipal>(domain, context => GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, samAccountName));

        public static PrincipalWrapper<UserPrincipal> GetUserBySid(string domain, string sid)
            => new PrincipalWrapper<UserPrincipal>(domain, context => UserPrincipal.FindByIdentity(context, IdentityType.Sid, sid));

        public static PrincipalWrapper<UserPrincipal> GetUserBySam(string domain, string samAccountName)
            => new PrincipalWrapper<UserPrincipal>(domain, context => UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, samAccountName));

        public static PrincipalWrapper<ComputerPrincipal> GetComputerBySid(string domain, string sid)
            => new PrincipalWrapper<ComputerPrincipal>(domain, context => ComputerPrincipal.FindByIdentity(context, IdentityType.Sid, sid));

        public static PrincipalWrapper<ComputerPrincipal> GetComputerBySam(string domain, string samAccountName)
            => new PrincipalWrapper<ComputerPrincipal>(domain, context => ComputerPrincipal.FindByIdentity(context, IdentityType.SamAccountName, samAccountName));

        /// <summary>
        /// GetTrustedForestDomainNames passes trust target names here as the forest context target.
        /// </summary>
        public static Forest GetForest(string domainName)
            => Forest.GetForest(new DirectoryContext(DirectoryContextType.Forest, domainName));

        public static Domain GetDomain(string domainName)
            => Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domainName));
    }
}
