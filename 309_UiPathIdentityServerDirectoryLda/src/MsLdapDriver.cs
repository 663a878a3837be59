/*
 * Runs LDAP searches against a domain's controllers, failing over between them and reusing
 * clients, then turns the result entries into directory users, groups or summaries. Each public
 * search hands a lambda to RetryAsync, which holds the domain's semaphore, walks the controller
 * URLs layer by layer from a random start, and calls ExecuteRequest once per attempt.
 * ExecuteRequest gets a client through GetClientAsync, which prefers a still-young client from the
 * domain's ConnectionPool and otherwise opens a new one; a client whose action completes goes back
 * into that pool. The domain config, with its semaphore and pool, comes from the connection cache
 * and is shared by every call for that domain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Directory.LdapAD;

public class MsLdapDriver : ILdapDriver
{
    private readonly ILdapConnectionCache _ldapConnectionCache;
    private readonly IUiPathLogger _logger;
    private readonly LdapConfig _ldapConfig;

    /// <summary>
    /// Factory for new clients that takes the config, the domain config, the controller URL and the
    /// logger; because it is an internal, assignable field, code in the same assembly can swap in
    /// another ILdapClient implementation.
    /// </summary>
    internal Func<LdapConfig, LdapDomainConfig, string, IUiPathLogger, ILdapClient> _createLdapClient = (c, conConfig,url,x) => new MsLdapClient(c, conConfig, url, x);

    public MsLdapDriver(LdapConfig ldapConfig, ILdapConnectionCache ldapConnectionCache, IUiPathLogger logger)
    {
        _ldapConnectionCache = ldapConnectionCache;

        _ldapConfig = ldapConfig;
        _logger = logger;
    }

    /// <summary>
    /// Tries the action against controllers until one succeeds and returns its result; only the
    /// LDAP error handled in ExecuteRequest continues the loop, other LDAP errors escape wrapped as
    /// DirectoryAdapterException, and the finally still releases the semaphore.
    /// </summary>
    public async Task<T> RetryAsync<T>(string domainName, Func<ILdapClient, Task<T>> action)
    {
        var ldapDomainConfig = _ldapConnectionCache.GetLdapDomainConfig(_ldapConfig, domainName);
        // The semaphore caps concurrent requests per domain; if no slot frees within MaxWaitInSec
        // the call fails without contacting any controller.
        if (await ldapDomainConfig.Mutex.WaitAsync(TimeSpan.FromSeconds(_ldapConfig.MaxWaitInSec)).ConfigureAwait(false) == false)
        {
            _logger.LogWarning("Too many connections on {domainName}", domainName.AsNotPii());
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.LdapConnectionCreationFailed);
        }

        try
        {
            var _random = new Random();
            var retryCount = 0;

            // Layers are tried in order, and every URL of a layer is tried before the next layer
            // starts; MaxRetry counts attempts across all layers, so with MaxRetry 3 and two
            // layers of two URLs, the third attempt is the first URL of layer 1 and a fourth
            // attempt throws instead.
            for (var layer = 0; layer < ldapDomainConfig.LdapUrls.Count; layer++)
            {
                var rand = _random.Next(0, ldapDomainConfig.LdapUrls[layer].Count);
                for (var i = 0; i < ldapDomainConfig.LdapUrls[layer].Count; i++)
                {
                    if (retryCount >= _ldapConfig.MaxRetry)
                    {
                        _logger.LogWarning("Max retry count exceeded {MaxRetry}", _ldapConfig.MaxRetry.AsNotPii());
                        throw new DirectoryAdapterException(DirectoryAdapterErrorCode.LdapConnectionCreationFailed);
                    }

                    retryCount++;

                    // The random offset spreads load across a layer while the modulo still visits
                    // each URL once: with 3 URLs and rand 2, pos runs 2, 0, 1.
                    var pos = (i + rand) % ldapDomainConfig.LdapUrls[layer].Count;

                    var (res, ok) = await ExecuteRequest(ldapDomainConfig, layer, pos, action);
                    if (ok)
                    {
                        return res;
                    }
                }
            }
        }
        finally
        {
            ldapDomainConfig.Mutex.Release();
        }
        // Reached only when every URL of every layer failed before MaxRetry was hit.
        throw new DirectoryAdapterException(DirectoryAdapterErrorCode.LdapConnectionCreationFailed);
    }

    /// <summary>
    /// Makes one attempt at the given layer and position, returning (result, true) on success and
    /// (default, false) when the caller should move on to the next URL.
    /// </summary>
    private async Task<(T, bool)> ExecuteRequest<T>(LdapDomainConfig ldapDomainConfig, int layer, int pos,  Func<ILdapClient, Task<T>> action)
    {
        ILdapClient client = null;

        try
        {
            _logger.LogDebug("Get client url:{LdapUrl}, layer:{layer}, pos:{pos}", ldapDomainConfig.LdapUrls[layer][pos].AsNotPii(), layer.AsNotPii(), pos.AsNotPii());
            // A pooled client may point at any controller of the domain, not necessarily the URL
            // just logged.
            client = await GetClientAsync(_ldapConfig, ldapDomainConfig, layer, pos);
            var response = await action(client);
            // Stamping DateTime.Now here means the lifetime check in GetClientAsync measures the
            // time since the client was last returned, not since it was created.
            ldapDomainConfig.ConnectionPool.Add((client, DateTime.Now));
            return (response, true);
        }
        catch(DirectoryAdapterException e)
        {
            // GetClientAsync turns every creation failure into DirectoryAdapterException, so a
            // controller that cannot be reached lands here and the loop moves on.
            _logger.LogWarning(e, "Could not connect to {LdapUrl}, go to next dc {layer},{pos} or retry connect pool", ldapDomainConfig.LdapUrls[layer][pos].AsNotPii(), layer.AsNotPii(), pos.AsNotPii());
        }
        catch(LdapException e)
        {
            // A client that hit an LDAP error is disposed rather than returned to the pool.
            client?.Dispose();
            // Error code 81 (server unavailable) is the only LDAP error that moves on to the next
            // controller; any other code aborts the whole retry.
            if (e.ErrorCode == 81)
            {
                _logger.LogError("unable to connect to domain: {domain}", ldapDomainConfig.DomainName.AsNotPii());
            }
            else
            {
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.LdapConnectionCreationFailed, e);
            }
        }
        return (default, false);
    }

    internal virtual async Task<ILdapClient> GetClientAsync(LdapConfig config, LdapDomainConfig ldapDomainConfig, int layer, int pos)
    {
        // Drains the pool until a usable client turns up: null entries are skipped, and clients
        // older than MaxClientLifeTimeInSec are disposed and dropped; TryTake removes the entry,
        // so the returned client stays out of the pool until ExecuteRequest adds it back.
        while (ldapDomainConfig.ConnectionPool.TryTake(out var entry))
        {
            if (entry.Item1 == null)
            {
                _logger.LogWarning("Found disposed client {DomainName}", ldapDomainConfig.DomainName.AsNotPii());
                continue;
            }

            var ts = DateTime.Now - entry.Item2;
            if (ts.TotalSeconds < _ldapConfig.MaxClientLifeTimeInSec)
            {
                _logger.LogDebug("Taken live client {DcUrl} for {domain}", entry.Item1.DcUrl.AsNotPii(), ldapDomainConfig.DomainName.AsNotPii());
                return entry.Item1;
            }
            entry.Item1.Dispose();
        }
        try
        {
            // A new client for the requested URL is built only when the pool yields nothing
            // usable; any failure here, including LDAP errors during InitConnectionAsync, becomes
            // DirectoryAdapterException and so moves on to the next URL instead of aborting.
            var ldapClient = _createLdapClient(config, ldapDomainConfig, ldapDomainConfig.LdapUrls[layer][pos],_logger );
            await ldapClient.InitConnectionAsync();
            return ldapClient;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Error occurs while creating ldap client");
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.LdapConnectionCreationFailed);
        }
    }

    public async Task<DirectoryEntity> GetEntityWithRetryAsync(string domainName,  string ldapFilter, DirectoryEntityType entityType, CancellationToken cancellationToken = default)
    {
        var result = await RetryAsync(domainName,
            async client => await client.SearchAsync<SearchResultEntry>(ldapFilter, Constants.AttributeList,LdapSearchScope.LDAP_SCOPE_SUBTREE, cancellationToken: cancellationToken));

        // SingleOrDefault gives null when nothing matches and throws InvalidOperationException
        // when the filter matches more than one entry.
        return ConvertToDirectoryEntity(result.SingleOrDefault(), entityType);
    }

    public async Task<IEnumerable<DirectoryEntityInfo>> GetEntitiesWithRetryAsync(string domainName,
        string ldapFilter,
        int pageSize,
        CancellationToken cancellationToken = default)
    {
        var result = await RetryAsync(domainName,
            async client => await client.SearchAsync<SearchResultEntry>(ldapFilter, Constants.AttributeList,LdapSearchScope.LDAP_SCOPE_SUBTREE, pageSize, cancellationToken));

        // The projection is lazy, so conversion runs only when the caller enumerates; entries
        // whose domain cannot be converted come back null and are filtered out.
        return result.Select(x => x.ToDirectoryEntityInfo(_ldapConnectionCache.TryConvertDomainToNetbios))
            .Where(x => x != null);
    }

    /// <summary>
    /// ids maps each requested account name to the key wanted in the result, so {"svc1": "42"}
    /// yields {"42": entity for svc1}.
    /// </summary>
    public async Task<IDictionary<string, DirectoryEntity>> GetEntitiesMapWithRetryAsync(string domainName,
        string ldapFilter,
        DirectoryEntityType entityType,
        Dictionary<string, string> ids,
        CancellationToken cancellationToken = default)
    {
        var entities = await RetryAsync(domainName,
            async client => await client.SearchAsync<SearchResultEntry>(ldapFilter, Constants.AttributeList,LdapSearchScope.LDAP_SCOPE_SUBTREE, cancellationToken: cancellationToken));

        var res = new Dictionary<string, DirectoryEntity>();

        foreach(var x in entities)
        {
            var convertedDirectoryEntity = ConvertToDirectoryEntity(x, entityType);

            if (convertedDirectoryEntity == null) {
                _logger.LogError("Failed to convert entity {itemDistinguishedName}", x?.DistinguishedName.AsNotPii());
            }
            else if (ids.ContainsKey(convertedDirectoryEntity.AccountName))
            {
                // Add throws if two returned entities resolve to the same account name.
                res.Add(ids[convertedDirectoryEntity.AccountName], convertedDirectoryEntity);
            }
            else
            {
                _logger.LogError("BulkResolveAsync returns entity not requested {deName}", convertedDirectoryEntity.Name.AsNotPii());
            }
        }

        return res;
    }

    /// <summary>
    /// Returns null for a null entry or for one whose domain cannot be converted; any entity type
    /// other than User or Group throws ArgumentException.
    /// </summary>
    private DirectoryEntity ConvertToDirectoryEntity(SearchResultEntry ldapEntry, DirectoryEntityType entityType)
    {
        if (ldapEntry == null)
            return null;

        return entityType switch
        {
            DirectoryEntityType.User => ldapEntry.ToDirectoryUser(_ldapConnectionCache.TryConvertDomainToNetbios),
            DirectoryEntityType.Group => ldapEntry.ToDirectoryGroup(_ldapConnectionCache.TryConvertDomainToNetbios),
            _ => throw new ArgumentException($"DirectoryEntityType: {entityType} is not supported.")
        };
    }
}
