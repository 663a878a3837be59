/*
 * Builds and keeps, for each directory domain, a connection config with its controller URLs, plus
 * two-way maps between full domain names and NetBIOS names. Initalize supplies the logger and
 * distributed cache and must come first, because loading logs through the logger.
 * LoadConnectionConfigsAsync runs under a process-wide semaphore. It first applies environment
 * overrides. It then tries the distributed cache. Otherwise it discovers the default domain's
 * controllers, asks them for every domain in the forest (and in trusted forests under Kerberos),
 * discovers each of those domains and writes the maps back to the cache. The lookup and conversion
 * methods then read the three dictionaries without taking the semaphore.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Directory.LdapAD;

public class LdapConnectionCache : ILdapConnectionCache
{
    private IUiPathLogger _logger;
    /// <summary>
    /// Static, so loads in every instance of this class in the process are serialized, while the
    /// loaded flags below belong to each instance.
    /// </summary>
    private static readonly SemaphoreSlim Mutex = new(1);
    private IDistributedCache _distributedCache;
    /// <summary>
    /// True once the distributed cache supplied all three maps, and the next load is then skipped
    /// unless the caller requires discovery.
    /// </summary>
    private bool _configLoadedFromCache;
    /// <summary>
    /// Once true, every later load returns at once, even when discovery is required.
    /// </summary>
    internal bool _configLoadedFromDiscovery;

    /// <summary>
    /// Only the first logger passed is kept, but each call replaces the distributed cache.
    /// </summary>
    public void Initalize(IUiPathLogger logger, IDistributedCache distributedCache)
    {
        if (_logger == null)
        {
            _logger = logger;
        }

        _distributedCache = distributedCache;
    }

    private void LoadEnvironmentSettings(LdapConfig ldapConfig)
    {
        // A setting is replaced only when its environment variable parses as an int; otherwise the
        // current value stays, e.g. MaxWaitInSec "30" gives 30, while "abc" or an unset variable
        // keeps 20. MaxRetry has no override.
        ldapConfig.MaxConnectPerDomain = TryGetEnvironmentSetting("MaxConnectPerDomain", out int maxConnectPerDomain) ? maxConnectPerDomain : ldapConfig.MaxConnectPerDomain;
        ldapConfig.MaxWaitInSec = TryGetEnvironmentSetting("MaxWaitInSec", out int maxWaitInSec) ? maxWaitInSec : ldapConfig.MaxWaitInSec;
        ldapConfig.MaxClientLifeTimeInSec = TryGetEnvironmentSetting("MaxClientLifeTimeInSec", out int maxClientLifeTimeInSec) ? maxClientLifeTimeInSec : ldapConfig.MaxClientLifeTimeInSec;
    }

    private bool TryGetEnvironmentSetting(string envVariableName, out int parsedValue)
    {
        // Only the exception path leaves -1, since TryParse writes 0 on failure; callers read the
        // value only when true is returned.
        parsedValue = -1;
        try
        {
            string envVariableValue = EnvironmentVariableUtility.Current.GetEnvironmentVariable(envVariableName);
            return int.TryParse(envVariableValue, out parsedValue);
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Failed to load ldap env variable: {envVariableName}", envVariableName.AsNotPii());
            return false;
        }
    }
    public async Task LoadConnectionConfigsAsync(string config, LdapConfig ldapConfig, bool enableDcDiscovery, bool discoveryRequired = false, CancellationToken token = default)
    {
        // Fast path without the semaphore; both checks are repeated after it is acquired.
        if (_configLoadedFromDiscovery)
        {
            return;
        }

        if (!discoveryRequired && _configLoadedFromCache)
        {
            return;
        }

        // If set, use environment variables for configurable ldap settings
        LoadEnvironmentSettings(ldapConfig);

        // The token only cancels this wait; a cancelled wait throws before the try, so it is not
        // wrapped and no release happens.
        await Mutex.WaitAsync(token).ConfigureAwait(false);
        _logger.LogInformation("Mutex is created for LoadConnectionConfigsAsync");
        try
        {
            _logger.LogInformation("Using domain config: MaxConnectPerDomain:{MaxConnectPerDomain}, MaxWaitInSec:{MaxWaitInSec}, MaxClientLifeTimeInSec:{MaxClientLifeTimeInSec}, configLoadedFromDiscovery:{configLoadedFromDiscovery}, configLoadedFromDiscovery:{configLoadedFromCache}", ldapConfig.MaxConnectPerDomain.AsNotPii(), ldapConfig.MaxWaitInSec.AsNotPii(), ldapConfig.MaxClientLifeTimeInSec.AsNotPii(), _configLoadedFromDiscovery.AsNotPii(), _configLoadedFromCache.AsNotPii());

            // Repeated because another caller may have finished loading while this one waited.
            if (_configLoadedFromDiscovery)
            {
                return;
            }

            if (!discoveryRequired && _configLoadedFromCache)
            {
                return;
            }

            // When discovery is required, the cache is still read and its maps installed, and
            // discovery then adds to or overwrites those entries without removing any.
            _configLoadedFromCache = await LoadDCsFromCacheAsync(ldapConfig);
            if (!discoveryRequired && _configLoadedFromCache)
            {
                return;
            }

            // The default domain is discovered first because its controllers are the ones queried
            // for the list of domains.
            var defaultDomainConfig = await DiscoverDomainConfigUrlsAsync(ldapConfig, ldapConfig.DefaultDomainName, enableDcDiscovery);
            _logger.LogInformation("Getting all domains from {DefaultDomainName}", ldapConfig.DefaultDomainName.AsNotPii());

            var domains = await GetAllDomainsAsync(ldapConfig, defaultDomainConfig, token);
            foreach (var domain in domains)
            {
                LdapDomainConfig domainConfig;
                // The default domain reuses the config already discovered instead of discovering
                // again; the match ignores case.
                if (ldapConfig.DefaultDomainName.Equals(domain.Item1, StringComparison.OrdinalIgnoreCase))
                {
                    domainConfig = defaultDomainConfig;
                }
                else
                {
                    domainConfig = await DiscoverDomainConfigUrlsAsync(ldapConfig, domain.Item1, enableDcDiscovery);
                }

                // Each domain gets its own semaphore sized from MaxConnectPerDomain after
                // environment overrides, 800 by default.
                domainConfig.Mutex = new SemaphoreSlim(ldapConfig.MaxConnectPerDomain);
                _logger.LogInformation("Max connection per domain reset to {MaxConnectPerDomain}", ldapConfig.MaxConnectPerDomain.AsNotPii());
                // Keys are stored exactly as returned, while the lookup methods lowercase their
                // input, so an entry is found only if it was stored in lowercase.
                _netBiosDomainCache[domain.Item2] = domain.Item1;
                _domainNetbiosCache[domain.Item1] = domain.Item2;
                _domainConnectionCache[domain.Item1] = domainConfig;
            }

            // A failed save is logged, not thrown, so the loaded flag is still set below.
            await SaveDCsToDistributedCacheAsync(ldapConfig);
            // Set only after every domain was processed; after an exception it stays false and the
            // next call tries again.
            _configLoadedFromDiscovery = true;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Error occurs while creating ldap connections");
            // Any failure inside the lock, including failed discovery of one domain, surfaces as
            // UserManagerNotInitialized with the cause inside.
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.UserManagerNotInitialized, ex);
        }
        finally
        {
            Mutex.Release();
            _logger.LogInformation("Mutex is released for LoadConnectionConfigsAsync");
        }
    }

    /// <summary>
    /// Example: subkey "_netBiosDomainCache" with default domain "dom.local" gives
    /// "_netBiosDomainCache_dom.local", so entries are kept apart per default domain.
    /// </summary>
    private static string GetCacheKey(string subkey, LdapConfig ldapConfig)
    {
        return $"{subkey}_{ldapConfig.DefaultDomainName}";
    }

    /// <summary>
    /// Returns true only when all three entries exist and deserialize to non-empty maps; a missing
    /// cache, absent entries or any error yields false, and errors are logged rather than thrown.
    /// </summary>
    internal virtual async Task<bool> LoadDCsFromCacheAsync(LdapConfig ldapConfig)
    {
        if (_distributedCache != null)
        {
            try
            {
                // Load domain config cache from distributed cache
                string netBiosDomain = await _distributedCache.GetStringAsync(GetCacheKey("_netBiosDomainCache", ldapConfig));
                string domainNetbios = await _distributedCache.GetStringAsync(GetCacheKey("_domainNetbiosCache", ldapConfig));
                string domainConnection = await _distributedCache.GetStringAsync(GetCacheKey("_domainConnectionCache", ldapConfig));
                // If any one of the three entries is missing or empty, the cache counts as having
                // no entry.
                if (!string.IsNullOrEmpty(netBiosDomain) && !string.IsNullOrEmpty(domainNetbios) && !string.IsNullOrEmpty(domainConnection))
                {
                    var deserializedNetBiosDomain = JsonSerializer.Deserialize<ConcurrentDictionary<string, string>>(netBiosDomain);
                    var deserializedDomainNetbios = JsonSerializer.Deserialize<ConcurrentDictionary<string, string>>(domainNetbios);
                    var deserializedDomainConnection = JsonSerializer.Deserialize<ConcurrentDictionary<string, LdapDomainConfig>>(domainConnection);
                    if (deserializedNetBiosDomain == null
                        || !deserializedNetBiosDomain.Any()
                        || deserializedDomainNetbios == null
                        || !deserializedDomainNetbios.Any()
                        || deserializedDomainConnection == null
                        || !deserializedDomainConnection.Any())
                    {
                        _logger.LogCritical("Could not deserialize dc config from distributed cache");
                        return false;
                    }

                    // Each cached config gets a fresh semaphore sized from the current
                    // MaxConnectPerDomain, whatever the JSON held for it.
                    foreach (var config in deserializedDomainConnection.Values)
                    {
                        config.Mutex = new SemaphoreSlim(ldapConfig.MaxConnectPerDomain);
                    }

                    // The dictionaries are swapped whole rather than merged, so a concurrent
                    // reader sees either the old map or the new one.
                    _netBiosDomainCache = deserializedNetBiosDomain;
                    _domainNetbiosCache = deserializedDomainNetbios;
                    _domainConnectionCache = deserializedDomainConnection;
                    _logger.LogInformation("Successfully loaded dc config from distributed cache");
                    return true;
                }
                else
                {
                    _logger.LogInformation("No distributed cache entry is available for dc config");
                }
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Could not load domain config from distributed cache");
            }
        }

        return false;
    }

    /// <summary>
    /// Writes only when all three maps are non-empty. The three keys are written one after another
    /// with a 90-day sliding expiration, so an entry lasts until 90 days pass without access. If a
    /// write fails partway, the loader rejects the incomplete set, because it requires all three
    /// entries.
    /// </summary>
    private async Task SaveDCsToDistributedCacheAsync(LdapConfig ldapConfig)
    {
        if (_distributedCache != null && _netBiosDomainCache.Any() && _domainConnectionCache.Any() && _domainNetbiosCache.Any())
        {
            // Save all domain
            try
            {
                string netBiosDomain = JsonSerializer.Serialize(_netBiosDomainCache);
                string domainNetbios = JsonSerializer.Serialize(_domainNetbiosCache);
                string domainConnection = JsonSerializer.Serialize(_domainConnectionCache);

                var option = new DistributedCacheEntryOptions { SlidingExpiration = TimeSpan.FromDays(90) };
                await _distributedCache.SetStringAsync(GetCacheKey("_netBiosDomainCache", ldapConfig), netBiosDomain, option);
                await _distributedCache.SetStringAsync(GetCacheKey("_domainNetbiosCache", ldapConfig), domainNetbios, option);
                await _distributedCache.SetStringAsync(GetCacheKey("_domainConnectionCache", ldapConfig), domainConnection, option);
                _logger.LogInformation("Saved netbios to domain mapping:{netBiosDomain}", netBiosDomain.AsNotPii());
                _logger.LogInformation("Saved domain to netbios mapping:{domainNetbios}", domainNetbios.AsNotPii());
                _logger.LogInformation("Saved domain dcs config:{domainConnection}", domainConnection.AsNotPii());
            }
            catch (Exception ex)
            {
                _logger.LogCritical(ex, "Could not write domain config to cache");
            }
        }
    }

    /// <summary>
    /// With discovery off, the config has a single group holding the domain name itself as the only
    /// URL. With discovery on, a temporary config copies the bind, Kerberos and SSL settings but
    /// uses this domain as its default, and the locator's nested URL lists are stored as returned.
    /// </summary>
    private async Task<LdapDomainConfig> DiscoverDomainConfigUrlsAsync(LdapConfig ldapConfig, string domainUrl, bool enableDcDiscovery)
    {
        _logger.LogInformation("Discover dc urls for {domainUrl}", domainUrl.AsNotPii());
        var ldapConnectConfig = new LdapDomainConfig
        {
            DomainName = domainUrl,
            IsSsl = ldapConfig.SslEnabled
        };

        if (enableDcDiscovery)
        {
            LdapConfig tempLdapConfig = new LdapConfig
            {
                DefaultDomainName = domainUrl,
                BindCredentials = ldapConfig.BindCredentials,
                BindDn = ldapConfig.BindDn,
                UseKerberosAuth = ldapConfig.UseKerberosAuth,
                SslEnabled = ldapConfig.SslEnabled,
            };

            LdapDcLocator ldapDcLocator = GetDcLocator(tempLdapConfig);
            List<List<string>> dcUrls = await ldapDcLocator.GetDomainControllerUrlsAsync();
            ldapConnectConfig.LdapUrls = dcUrls;
        }
        else
        {
            ldapConnectConfig.LdapUrls = new List<List<string>> { new List<string> { domainUrl } };
        }

        return ldapConnectConfig;
    }

    /// <summary>
    /// Internal and assignable, so code in this assembly can replace the client that
    /// GetAllDomainsAsync creates for each controller URL.
    /// </summary>
    internal Func<LdapConfig, LdapDomainConfig, string, IUiPathLogger, ILdapClient> _createLdapClient = (ldapConfig, conConfig, url, logger) => new MsLdapClient(ldapConfig, conConfig, url, logger);

    /// <summary>
    /// Flattens the nested URL lists in order (e.g. [[a,b],[c]] tries a, then b, then c) and
    /// returns the result from the first controller that connects and answers. Failures, including
    /// cancellation, are logged and the next URL is tried. When every URL fails, or the list is
    /// empty, it throws NoValidDomainCNIsFound. Each tuple is (full domain name, NetBIOS name), as
    /// the caller uses it.
    /// </summary>
    internal virtual async Task<IEnumerable<(string, string)>> GetAllDomainsAsync(LdapConfig ldapConfig, LdapDomainConfig ldapDomainConfig, CancellationToken token = default)
    {
        List<string> dcUrls = ldapDomainConfig.LdapUrls.SelectMany(x => x).ToList();
        foreach (var dcUrl in dcUrls)
        {
            try
            {
                using ILdapClient _ldapClient = _createLdapClient(ldapConfig, ldapDomainConfig, dcUrl, _logger);
                await _ldapClient.InitConnectionAsync();
                var trustedDomains = await _ldapClient.GetAllDomainsInForestAsync(token);
                HashSet<(string, string)> res = new();
                // The set removes duplicates between this forest and the trusted forests.
                res.UnionWith(trustedDomains);

                if (ldapConfig.UseKerberosAuth)
                {
                    IEnumerable<(string, string, string)> getTrustedDomainsRes = await _ldapClient.GetAllDomainsInTrustedForestAsync(token);
                    // The third item of each trusted-forest result is dropped, keeping only the
                    // name pair.
                    res.UnionWith(getTrustedDomainsRes.Select(x => (x.Item1, x.Item2)));
                }
                return res;
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Could not get all domains using {dcUrl}", dcUrl.AsNotPii());
            }
        }

        _logger.LogError("Could not get all domains for {ldapConfigDefaultDomainName}", ldapConfig.DefaultDomainName.AsNotPii());
        throw new DirectoryAdapterException(DirectoryAdapterErrorCode.NoValidDomainCNIsFound);
    }

    internal readonly ConcurrentDictionary<string, string> _domainSidCache = new();
    internal ConcurrentDictionary<string, LdapDomainConfig> _domainConnectionCache = new();
    internal ConcurrentDictionary<string, string> _netBiosDomainCache = new();
    internal ConcurrentDictionary<string, string> _domainNetbiosCache = new();

    public virtual IEnumerable<DomainInfo> GetAllDomains()
    {
        // Lazy projection over the live dictionary, so enumerating later reflects its contents at
        // that time.
        return _netBiosDomainCache.Select(x => new DomainInfo { NetbiosName = x.Key, Name = x.Value });
    }

    public virtual LdapDcLocator GetDcLocator(LdapConfig ldapConfig)
    {
        return new LdapDcLocator(ldapConfig, _logger);
    }

    /// <summary>
    /// A null or empty name falls back to the default domain. The name is lowercased and looked up
    /// first as a full domain name, then as a NetBIOS name mapped to its domain, e.g. "CORP" →
    /// "corp" → "corp.dom.local" → config. If either lookup misses, NoValidDomainCNIsFound is
    /// thrown.
    /// </summary>
    public virtual LdapDomainConfig GetLdapDomainConfig(LdapConfig config, string domainName)
    {
        _logger.LogDebug("Get ldap domain config for {domainName}", domainName.AsNotPii());
        if (string.IsNullOrEmpty(domainName))
        {
            domainName = config.DefaultDomainName;
        }

        domainName = domainName.ToLowerInvariant();
        if (!_domainConnectionCache.TryGetValue(domainName, out LdapDomainConfig ldapDomainConfig))
        {
            if (_netBiosDomainCache.TryGetValue(domainName, out var trustedDomain))
            {
                if (!_domainConnectionCache.TryGetValue(trustedDomain, out ldapDomainConfig))
                {
                    _logger.LogWarning("No connection config has found for {domainName} in connection cache", domainName.AsNotPii());
                    throw new DirectoryAdapterException(DirectoryAdapterErrorCode.NoValidDomainCNIsFound);
                }
            }
            else
            {
                _logger.LogWarning("No connection config has found for {domainName} in netbios cache", domainName.AsNotPii());
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.NoValidDomainCNIsFound);
            }
        }

        return ldapDomainConfig;
    }

    /// <summary>
    /// Null input returns false. Otherwise the lowercased domain is looked up, and on a miss
    /// netbiosName stays null.
    /// </summary>
    public virtual bool TryConvertDomainToNetbios(string domain, out string netbiosName)
    {
        netbiosName = null;
        if (domain == null)
        {
            return false;
        }

        var normalizedDomain = domain.ToLowerInvariant();
        if (!_domainNetbiosCache.TryGetValue(normalizedDomain, out netbiosName))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Mirror of TryConvertDomainToNetbios: null gives false, otherwise a lowercased lookup in the
    /// NetBIOS-to-domain map.
    /// </summary>
    public virtual bool TryConvertNetbiosToDomain(string netbiosName, out string domain)
    {
        domain = null;
        if (netbiosName == null)
        {
            return false;
        }

        var normalizedNetbiosName = netbiosName.ToLowerInvariant();
        if (!_netBiosDomainCache.TryGetValue(normalizedNetbiosName, out domain))
        {
            return false;
        }

        return true;
    }
}
