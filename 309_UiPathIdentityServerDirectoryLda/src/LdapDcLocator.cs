/*
 * Finds the domain controllers for the configured default domain through DNS SRV lookups and
 * returns their host names grouped into ordered tiers. GetDomainControllerUrlsAsync resolves every
 * DC for the domain and sorts them by priority, then weight. It asks the DCs one at a time over
 * LDAP for the current and next closest site, then fills the tiers in order: the current site's
 * DCs, the next closest site's DCs, and all the rest. A shared name set keeps each host in the
 * first tier it reaches. If no DC is found or any step throws, the result is one tier holding only
 * the domain name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DnsClient;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Directory.LdapAD
{
    public class LdapDcLocator
    {
        /// <summary>
        /// Factory used by GetSitesAsync for each DC it probes; being virtual, it can be overridden
        /// to supply a different ILdapClient.
        /// </summary>
        internal virtual ILdapClient CreateLdapClient(LdapConfig ldapConfig, LdapDomainConfig connectConfig, string url, IUiPathLogger logger)
        {
            return new MsLdapClient(ldapConfig, connectConfig, url, logger);
        }

        /// <summary>
        /// DnsClient builds the query name from service, tag and base domain, e.g.
        /// _ldap._tcp.dc._msdcs.example.org for domain example.org.
        /// </summary>
        internal virtual async Task<ServiceHostEntry[]> GetAllDcsAsync(string domain)
        {
            return await _dnsClient.ResolveServiceAsync(domain, "ldap", "tcp.dc._msdcs");
        }

        /// <summary>
        /// Same lookup narrowed to one site, e.g. _ldap._tcp.SiteA._sites.example.org.
        /// </summary>
        internal virtual async Task<ServiceHostEntry[]> GetAllDcsForSiteAsync(string domain, string site)
        {
            return await _dnsClient.ResolveServiceAsync(domain, "ldap", $"tcp.{site}._sites");
        }

        /// <summary>
        /// Internal and not readonly, so the resolver created in the constructor can be replaced
        /// after construction.
        /// </summary>
        internal ILookupClient _dnsClient;
        private readonly LdapConfig _ldapConfig;
        private readonly IUiPathLogger _logger;

        public LdapDcLocator(LdapConfig ldapConfig, IUiPathLogger logger)
        {
            _ldapConfig = ldapConfig;
            _logger = logger;
            _dnsClient = new LookupClient();
        }

        public virtual async Task<List<List<string>>> GetDomainControllerUrlsAsync()
        {
            var dcUrls = new List<List<string>>();
            try
            {
                var allDCs = await GetAllDcsAsync(_ldapConfig.DefaultDomainName);
                if (allDCs.Length == 0)
                {
                    _logger.LogError("Failed to get any DomainControllers for {DefaultDomainName}", _ldapConfig.DefaultDomainName.AsNotPii());
                    return new List<List<string>>
                    {
                        new List<string> { _ldapConfig.DefaultDomainName }
                    };
                }

                // Must run before site discovery and deduplication, so the LDAP connections and
                // the name set both use names without the final dot.
                RemoveTrailingDot(allDCs);

                // Lower priority comes first and ties go to the higher weight;
                // (10,50),(0,5),(0,100) sorts to (0,100),(0,5),(10,50), which is also the order
                // GetSitesAsync probes them in.
                Array.Sort(allDCs, (x, y) => x.Priority != y.Priority
                    ? x.Priority.CompareTo(y.Priority)
                    : y.Weight.CompareTo(x.Weight));

                var (currentSite, nextClosestSite) = await GetSitesAsync(allDCs);

                // Shared by all three tier-building calls, so a DC already placed in a site tier
                // is skipped in the later tiers.
                var dcNames = new HashSet<string>();

                _logger.LogInformation("Get currentSite:{currentSite} nextClosestSite:{nextClosestSite}", currentSite.AsNotPii(), nextClosestSite.AsNotPii());

                // The call order fixes the tier order; each call adds a tier only when it has new
                // names.
                await PutDcFromSiteToListAsync(currentSite, dcUrls, dcNames);
                await PutDcFromSiteToListAsync(nextClosestSite, dcUrls, dcNames);

                // The leftover tier holds every resolved DC not already in a site tier, still in
                // sorted order.
                var urls = PutDcsToList(allDCs, dcUrls, dcNames);
                _logger.LogInformation("Add DC urls {urls} for others", string.Join(',', urls).AsNotPii());

                return dcUrls;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to get ldap connection configs for {DefaultDomainName}",
                    _ldapConfig.DefaultDomainName.AsNotPii());
                return new List<List<string>>
                {
                    new List<string> { _ldapConfig.DefaultDomainName }
                };
            }
        }

        private async Task PutDcFromSiteToListAsync(string siteName, List<List<string>> dcUrls, HashSet<string> dcNames)
        {
            // GetSitesAsync reports an unknown site as "", so that site adds no tier.
            if (!string.IsNullOrEmpty(siteName))
            {
                var dcForSite = await GetAllDcsForSiteAsync(_ldapConfig.DefaultDomainName, siteName);
                RemoveTrailingDot(dcForSite);

                Array.Sort(dcForSite, (x, y) => x.Priority != y.Priority
                    ? x.Priority.CompareTo(y.Priority)
                    : y.Weight.CompareTo(x.Weight));

                var urls = PutDcsToList(dcForSite, dcUrls, dcNames);
                _logger.LogInformation("Add {count} DC urls {urls} for {siteName}", urls.Count.AsNotPii(), string.Join(',', urls).AsNotPii(), siteName.AsNotPii());
            }
        }

        /// <summary>
        /// Appends only host names not yet in dcNames and records them there. A new tier is added
        /// only when at least one name is new. Returns the newly added names, which may be an empty
        /// list; for example, with {a} already seen, entries a,b,c add the tier [b,c].
        /// </summary>
        private static List<string> PutDcsToList(ServiceHostEntry[] Dcs, List<List<string>> dcUrls, HashSet<string> dcNames)
        {
            var newDcs = new List<string>();
            foreach (var dc in Dcs)
            {
                if (!dcNames.Contains(dc.HostName))
                {
                    newDcs.Add(dc.HostName);
                    dcNames.Add(dc.HostName);
                }
            }

            if (newDcs.Any())
            {
                dcUrls.Add(newDcs);
            }

            return newDcs;
        }

        /// <summary>
        /// Probes DCs in the given order and returns the first answer in which either site name is
        /// non-empty. A DC that fails to connect or answer is logged and skipped, and each client
        /// is disposed at the end of its iteration. ("", "") means no DC gave site information.
        /// </summary>
        private async Task<(string currentSite, string nextClosestSite)> GetSitesAsync(ServiceHostEntry[] allDCs)
        {
            foreach (var dc in allDCs)
            {
                try
                {
                    var connectConfig = new LdapDomainConfig(dc.HostName, dc.HostName);
                    using ILdapClient ldapClient = CreateLdapClient(_ldapConfig, connectConfig, dc.HostName, _logger);
                    await ldapClient.InitConnectionAsync();
                    var sites = await ldapClient.DiscoverSiteAsync(_ldapConfig.DefaultDomainName);
                    if (sites.currentSite != "" || sites.nextClosestSite != "")
                    {
                        return sites;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to get site info from DC {dcHostName}, will try other DCs", dc.HostName.AsNotPii());
                    continue;
                }
            }

            _logger.LogInformation("Failed to get sites for {DefaultDomainName}, returning empty sites", _ldapConfig.DefaultDomainName.AsNotPii());
            return ("", "");
        }

        /// <summary>
        /// Overwrites HostName on each entry in place, so callers see the trimmed names in the same
        /// array.
        /// </summary>
        private static void RemoveTrailingDot(ServiceHostEntry[] hostEntries)
        {
            foreach (var iPHostEntry in hostEntries)
            {
                var hostName = iPHostEntry.HostName.TrimEnd('.');
                iPHostEntry.HostName = hostName;
            }
        }
    }
}
