/*
 * Wraps an LDAP connection to an Active Directory domain controller to bind and run directory
 * searches. The constructor only stores configuration. InitConnectionAsync must run before any
 * search: it creates and binds the connection and, when no default naming context is configured,
 * reads one from the root DSE into the shared domain config. Every query funnels through
 * SearchInternalAsync, which sends one request, hands each returned entry to a per-entry callback
 * that fills a result local to the calling method, and wraps any failure in
 * DirectoryAdapterException. Dispose releases the connection.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using UiPath.IdentityServer.Resources;
using UiPath.Platform.Logging.Abstractions;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.IdentityServer.Directory.Extensions;
using UiPath.Platform.Configuration.Abstractions;
using System.Diagnostics;

using UiPath.IdentityServer.Common;
using System.Net;
using UiPath.IdentityServer.Directory.Abstractions;
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Directory.LdapAD
{
    /// <summary>
    /// Exposes forest, trust, group-membership and generic searches over a single bound connection;
    /// the finalizer takes the non-disposing path of the dispose pattern.
    /// </summary>
    public class MsLdapClient: ILdapClient, IDisposable
    {
        //From the MS file : MS-ADTS
        //Represents a global bidirectional trust. Incoming means that the trusting domain's resources can authenticate against resources of the trusted domain.
        private const string BiDirection = "3";
        /// <summary>
        /// Root DSE attribute read during InitConnectionAsync when the config has no naming
        /// context; its value becomes the base for SearchAsync and the trust searches.
        /// </summary>
        private const string DefaultNamingContext = "defaultNamingContext";
        /// <summary>
        /// Root DSE attribute read on every GetAllDomainsInForestAsync call and not cached.
        /// </summary>
        private const string ConfigurationNamingContext = "configurationNamingContext";
        /// <summary>
        /// Stays null until InitConnectionAsync runs; IsConnectionAlive only checks this field.
        /// </summary>
        private LdapConnection _ldapConnection;
        /// <summary>
        /// Mutated by this class: IsSsl is set in the constructor and DefaultNameContext is filled
        /// after the root DSE lookup.
        /// </summary>
        private readonly LdapDomainConfig _ldapConnectConfig;
        private readonly LdapConfig _ldapConfig;
        private readonly IUiPathLogger _logger;
        /// <summary>
        /// Makes repeated Dispose calls no-ops.
        /// </summary>
        private bool _disposedValue;
        public static bool IsWindows()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        }
        /// <summary>
        /// Attribute list for the DiscoverSiteAsync query, allocated once per instance.
        /// </summary>
        private readonly string[] _netLogon = new String[] { "netlogon" };
        public string DcUrl { get; }
        public MsLdapClient(LdapConfig ldapConfig, LdapDomainConfig connectConfig, string url, IUiPathLogger logger)
        {
            _ldapConnectConfig = connectConfig;
            _ldapConfig = ldapConfig;
            _logger = logger;
            DcUrl = url;
            // The domain config's IsSsl is overwritten to follow the top-level LdapConfig flag,
            // whatever value it arrived with.
            _ldapConnectConfig.IsSsl = ldapConfig.SslEnabled;
            _logger.LogInformation("Created client with url: {url}", url.AsNotPii());
        }

        /// <summary>
        /// Passes false, so the finalizer only sets the disposed flag and never touches the
        /// connection.
        /// </summary>
        ~MsLdapClient() =>  Dispose(false);

        public virtual async Task InitConnectionAsync()
        {
            // Targets the single server in DcUrl on the port that the domain config reports as
            // effective.
            var ldap = new LdapDirectoryIdentifier(DcUrl, _ldapConnectConfig.EffectiveLdapConnectionPort);

            if (_ldapConfig.UseKerberosAuth)
            {
                // No credential is passed, so Kerberos negotiation uses the security context of
                // the running process.
                _ldapConnection = new LdapConnection(ldap, null, AuthType.Kerberos);
            }
            else
            {
                // BindDn and BindCredentials are used as a simple bind's user name and password.
                var credentials = new NetworkCredential(_ldapConfig.BindDn, _ldapConfig.BindCredentials);
                _ldapConnection = new LdapConnection(ldap, credentials, AuthType.Basic);
            }

            if (_ldapConfig.SslEnabled)
            {
                // Session options must be set before Bind, which is why SSL and the protocol
                // version are configured here.
                _ldapConnection.SessionOptions.SecureSocketLayer = true;
                _logger.LogInformation("SSL is enabled");
            }
            _ldapConnection.SessionOptions.ProtocolVersion = 3;

            // As we don't use dns in linux side, if there is trust between domains, AD can return referral codes response, we can ignore these codes.
            // When we call SocketConnect.Bind with server address response is beginning:
            //message ProtocolOp:
            //- searchResRef (3)
            //  - searchResRef : 1 item
            //    - Item: id-at-dc=child,dc=root,dc=com
            //      Label:id-at-dc=child,dc=root,dc=com
            //      [Expert Info (Warning/Protocol): Referral (returned reference to another server)]
            //      [Referral (returned reference to another server)]
            //      [Severity level: Warning]
            //      [Group: Protocol]
            //  [Expert Info (Chat/Sequence): id-at-dc=child,dc=root,dc=com]
            //      -   [Message: id-at-dc=child,dc=root,dc=com]
            //      -   [Severity level: Chat]
            //      - [Group: Sequence]
            // But if we Bind to any name of domains of forest, connection can be established between any domains

            if (IsWindows())
            {
                // On other platforms the referral-chasing option is left at its library default.
                _ldapConnection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;
            }

            // Bind is synchronous and outside SearchInternalAsync, so a failed bind surfaces as
            // the library's own exception, not a DirectoryAdapterException.
            _ldapConnection.Bind();

            _logger.LogInformation("Successfully bound with Dn {_ldapConfigBindDn}, Kerberos: {kerberosIsEnabled}, ssl: {sslIsEnabled}",
                _ldapConfig.BindDn.AsNotPii(), _ldapConfig.UseKerberosAuth.AsNotPii(), _ldapConfig.SslEnabled.AsNotPii());
            
            // These calls are not done in parallel, because not all AD servers can manage to receive subsequent requests so close after binding
            if (string.IsNullOrEmpty(_ldapConnectConfig.DefaultNameContext))
            {
                // The return value is ignored because GetRootDSEAttributeAsync stores the default
                // naming context in the domain config itself.
                await GetRootDSEAttributeAsync(DefaultNamingContext);
            }

        }

        /// <summary>
        /// Reads one attribute from the root DSE using an empty base, Base scope and a match-all
        /// filter. The ArgumentException thrown inside the callback is caught by
        /// SearchInternalAsync and rethrown as DirectoryAdapterException. If the server returns no
        /// entries, the callback never runs, and null is returned and stored.
        /// </summary>
        private async Task<string> GetRootDSEAttributeAsync(string attributeName)
        {
            const string searchBase = "";
            const string filter = "(objectclass=*)";
            var attributes = new string[] { attributeName };
            string result = null;
            await SearchInternalAsync(searchBase, filter, attributes, ldapEntry =>
            {
                if (ldapEntry.Attributes.Contains(attributeName))
                {
                    // Only the first value is used when the attribute is multi-valued.
                    result = (string)ldapEntry.Attributes[attributeName].GetValues(Type.GetType("System.String"))[0];
                }

                if (string.IsNullOrEmpty(result))
                {
                    _logger.LogError("Found invalid {attributeName} attribute.", attributeName.AsNotPii());
                    throw new ArgumentException("Found invalid " + attributeName + " attribute.");
                }
            }, null, SearchScope.Base, CancellationToken.None);

            // Only the default naming context is cached; other attributes are just returned.
            if (attributeName == DefaultNamingContext)
            {
                _ldapConnectConfig.DefaultNameContext = result;
            }

            _logger.LogInformation("Found attribute:{attributeName} value:{result}", attributeName.AsNotPii(), result.AsNotPii());
            return result;
        }

        /// <summary>
        /// Standard dispose pattern: managed resources are released only when called from Dispose,
        /// never from the finalizer.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _ldapConnection?.Dispose();
                }
                _disposedValue = true;
            }
        }
        public virtual void Dispose()
        {
            Dispose(true);
            // The finalizer would have nothing left to do once the connection has been disposed.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Sends one search and feeds its entries to perEntryAction in server order. The scope
        /// defaults to Subtree. A non-null pageSize attaches a paging control with that page size.
        /// Results reach callers only through the callback's side effects.
        /// </summary>
        private async Task SearchInternalAsync(string searchBase, string filter, string[] attributes, Action<SearchResultEntry> perEntryAction,
            int? pageSize, SearchScope scope = SearchScope.Subtree, CancellationToken token = default)
        {
            var watch = Stopwatch.StartNew();
            // Built before the try block so the catch can log which search failed. It is logged as
            // PII because base and filter may hold user data.
            var message =
                $"Perform LDAP search, base: {searchBase}, filter: {filter} and attributes: {string.Join(",", attributes)}";
            try
            {
                var searchRequest = new SearchRequest(searchBase, filter, scope, attributes);

                if (pageSize != null) {
                     var serverPageRequest = new PageResultRequestControl(pageSize.Value);
                    searchRequest.Controls.Add(serverPageRequest);
                }
                
                // FromAsync turns the Begin/EndSendRequest pair into an awaitable Task;
                // NoPartialResultSupport asks for the complete response at once.
                var response = (SearchResponse)await Task<DirectoryResponse>.Factory.FromAsync(_ldapConnection.BeginSendRequest,
                    _ldapConnection.EndSendRequest, searchRequest, PartialResultProcessing.NoPartialResultSupport, null);

                // A missing response or entry list is logged and treated as zero entries, so
                // callers get their empty or default result instead of an error.
                if (response == null || response.Entries == null)
                {
                    watch.Stop();
                    _logger.LogError("{message} returned null result.", message.AsPii());
                    return;
                }

                foreach (SearchResultEntry entry in response.Entries)
                {
                    // If request isn't set to terminate at the end of the method,
                    // checkif cancellation token is set to terminate the loop and exit the method.

                    if (token.IsCancellationRequested)
                        return;

                    // Process the found entry by the perEntryAction lambda.
                    perEntryAction(entry);
                }
                watch.Stop();
                _logger.LogInformation("{message} finished in {watch.ElapsedMilliseconds} ms", message.AsPii(), watch.ElapsedMilliseconds.AsNotPii());
            }
            catch (Exception ex)
            {
                // For debug purpose we log pii values in error. Serializers shouldn't log on their own the exceptions containing pii.
                _logger.LogError(ex, "{message} failed with exception", message.AsPii());
                // Every failure, including exceptions thrown by the callbacks, is wrapped with the
                // same error code and keeps the original as the inner exception.
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.LdapAdAdapterEventCanceled, ex);
            }
        }

        /// <summary>
        /// Search the ldap server for group of which the user is a member
        /// </summary>
        /// <param name="userDN">user dn</param>
        /// <returns>A collection of strings containing dn for every group the user is a member</returns>
        public async Task<IEnumerable<string>> SearchMemberGroupIdsAsync(string userDN, CancellationToken token = default)
        {
            _logger.LogDebug("Search user group Ids for {userDN}", userDN.AsNotPii());
            // Checked before any request is sent, so this ArgumentException reaches the caller
            // unwrapped.
            if (string.IsNullOrEmpty(userDN))
            {
                throw new ArgumentException("User DN cannot be null or empty."); //this should be verified in calls from service
            }

            var results = new List<string>();
            // tokenGroups is a constructed AD attribute that is only returned for a Base-scope
            // read of the object itself, so the user's DN is the base and no filter is given.
            await SearchInternalAsync(userDN, null, new[] { "tokenGroups" }, ldapEntry =>
            {
                object[] attrVals = null;
                if (ldapEntry.Attributes.Contains("tokenGroups"))
                {
                    // Each value is one binary SID, for a group the user belongs to directly or
                    // transitively.
                    attrVals = ldapEntry.Attributes["tokenGroups"].GetValues(Type.GetType("System.Byte[]"));
                }

                if (attrVals == null)
                {
                    _logger.LogError("Found invalid 'tokenGroups' attribute.");
                    return;
                }
                foreach (var res in attrVals) //multiple values -> creating one userTokenGroupsEntry for every object (= one values)
                {
                    try
                    {
                        // The string form of each SID is added, so the result holds SIDs, not DNs.
                        // A conversion error is logged and rethrown, then wrapped by
                        // SearchInternalAsync.
                        var entryUserTokenGroupsEntry = LdapUtils.ConvertSidToStringSid((byte[])res, false);
                        results.Add(entryUserTokenGroupsEntry);
                    }
                    catch (ArgumentException argEx)
                    {
                        _logger.LogError(argEx, "Failed to convert sid to string sid");
                        throw;
                    }
                }
            }, null, SearchScope.Base, token: token);

            _logger.LogDebug("Found {resultsCount} LdapEntries for search user group Ids for {userDN}", results.Count.AsNotPii(), userDN.AsNotPii());
            return results;
        }

        public async Task<(string, string)> DiscoverSiteAsync(string domain)
        {
            // Returned unchanged when no entry comes back or the netlogon value is empty.
            var res = ("", "");
            await SearchInternalAsync(
                "",
                "(&(DnsDomain=" + domain.EscapeLdapSearchFilter() + ")(NtVer=\\16\\00\\00\\00))",
                _netLogon,
                ldapEntry =>
                {
                    byte[] netLogon = null;
                    if (ldapEntry.Attributes.Contains("netlogon"))
                    {
                        netLogon = (byte[])ldapEntry.Attributes["netlogon"].GetValues(Type.GetType("System.Byte[]"))[0];
                    }
                    if (netLogon == null || netLogon.Length == 0)
                    {
                        _logger.LogError("Found invalid 'netlogon' attribute.");
                        return;
                    }

                    // LdapUtils.ReadBuffer parses the binary reply into the returned pair; if
                    // several entries arrived, the last one wins.
                    res = LdapUtils.ReadBuffer(netLogon);
                },
                null, SearchScope.Base
                );
            return res;
        }
        public virtual async Task<IEnumerable<(string dnsDomainName, string netbiosDomainName)>> GetAllDomainsInForestAsync(CancellationToken token = default)
        {
            // The set removes duplicate pairs after lowercasing.
            var res = new HashSet<(string dnsDomainName, string netbiosDomainName)>();
            var configNamingContext = await GetRootDSEAttributeAsync(ConfigurationNamingContext);
            // Subtree search under the configuration naming context for objects that have any
            // nETBIOSName value.
            await SearchInternalAsync(configNamingContext, "(nETBIOSName=*)", new[] {
                 "dnsRoot",
                 "nETBIOSName"
            }, ldapEntry =>
            {
                string dnsRoot = null;
                if (ldapEntry.Attributes.Contains("dnsRoot"))
                {
                    dnsRoot = (string)ldapEntry.Attributes["dnsRoot"].GetValues(Type.GetType("System.String"))[0];
                }

                if (string.IsNullOrEmpty(dnsRoot))
                {
                    _logger.LogError("Found invalid 'dnsRoot' attribute.");
                    return;
                }

                string neBiosName = null;

                if (ldapEntry.Attributes.Contains("nETBIOSName"))
                {
                    neBiosName = (string)ldapEntry.Attributes["nETBIOSName"].GetValues(Type.GetType("System.String"))[0];
                }

                if (string.IsNullOrEmpty(neBiosName))
                {
                    _logger.LogError("Found invalid 'nETBIOSName' attribute.");
                    return;
                }

                // Lowercasing merges entries that differ only by case, so
                // "Corp.Example.com"/"CORP" and "corp.example.com"/"corp" become one element.
                res.Add((dnsRoot.ToLowerInvariant(), neBiosName.ToLowerInvariant()));
                _logger.LogInformation("Add domain in the forest: {dnsRoot},{nETBIOSName}", dnsRoot.ToLowerInvariant().AsNotPii(), neBiosName.ToLowerInvariant().AsNotPii());
            }, null,
            token: token);
            return res;
        }

        /// <summary>
        /// Get all the netbios and DNS names of all the domains in the forests of all trusted external domains
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual async Task<IEnumerable<(string dnsDomainName, string netbiosDomainName, string rootDomainName)>> GetAllDomainsInTrustedForestAsync(CancellationToken token = default)
        {
            var res = new HashSet<(string dnsDomainName, string netbiosDomainName, string rootDomainName)>();
            // The base depends on DefaultNameContext set by InitConnectionAsync. The OID is the
            // bitwise-AND matching rule, so only trusts whose trustAttributes has bit value 8 set
            // match, e.g. 72 (64+8) matches and 64 does not.
            await SearchInternalAsync("CN=System," + _ldapConnectConfig.DefaultNameContext,
                "(&(objectClass=trustedDomain)" +
                "(msDS-TrustForestTrustInfo=*)" +
                "(trustAttributes" +
                ":1.2.840.113556.1.4.803:=8))",
                new[] {
                 "cn",
                 "msDS-TrustForestTrustInfo"
                 }, ldapEntry =>
                {
                    // The trust object's cn is used as the root domain name for every pair decoded
                    // from its forest trust data.
                    string rootDomainName = null;

                    if (ldapEntry.Attributes.Contains("cn"))
                    {
                        rootDomainName = (string)ldapEntry.Attributes["cn"].GetValues(Type.GetType("System.String"))[0];
                    }

                    if (string.IsNullOrEmpty(rootDomainName))
                    {
                        _logger.LogError("Could not find 'cn' attribute.");
                        return;
                    }

                    byte[] forestTrustData = null;
                    if (ldapEntry.Attributes.Contains("msDS-TrustForestTrustInfo"))
                    {
                        forestTrustData = (byte[])ldapEntry.Attributes["msDS-TrustForestTrustInfo"].GetValues(Type.GetType("System.Byte[]"))[0];
                    }
                    if (forestTrustData == null || forestTrustData.Length == 0)
                    {
                        _logger.LogError("Found invalid 'trustForestTrustInfo' attribute.");
                        return;
                    }
                    // In the trusted forest of a AD domain, set of all NetBIOS/DNS Name Pair domains of which each can be a netbios or DNS domain name of AD domain reside
                    var nameDomains = LdapUtils.GetDomainsInTrustedForest(forestTrustData);
                    foreach (var domain in nameDomains)
                    {
                        // Unlike the other domain lists, these names are not lowercased, so case
                        // variants are kept as separate set elements.
                        res.Add((domain.Item1, domain.Item2, rootDomainName));
                        _logger.LogInformation("Add domain in trusted forest: {domainNetbiosNamesItem1},{domainNetbiosNamesItem2},rootdomain:{rootDomainName}", domain.Item1.AsNotPii(), domain.Item2.AsNotPii(), rootDomainName.AsNotPii());
                    }

                }, null,
                token: token);
            return res;
        }



        /// <summary>
        /// Get all the netbios names of all trusted AD domains
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual async Task<IEnumerable<(string dnsDomainName, string netbiosDomainName)>> GetAllTrustedDomainsAsync(CancellationToken token = default)
        {
            var res = new HashSet<(string dnsDomainName, string netbiosDomainName)>();
            // Same base as the forest-trust search, but every trustedDomain object is returned;
            // the direction is filtered in the callback.
            await SearchInternalAsync("CN=System," + _ldapConnectConfig.DefaultNameContext,
                "(objectClass=trustedDomain)",
                new[] {
                 "cn",
                 "trustDirection",
                 "flatName"
                 }, ldapEntry =>
                 {
                     string neBiosName = null;
                     if (ldapEntry.Attributes.Contains("cn"))
                     {
                         neBiosName = (string)ldapEntry.Attributes["cn"].GetValues(Type.GetType("System.String"))[0];
                     }
                     string directionValue = null;
                     if (ldapEntry.Attributes.Contains("trustDirection"))
                     {
                         directionValue = (string)ldapEntry.Attributes["trustDirection"].GetValues(Type.GetType("System.String"))[0];
                     }

                     // Entries lacking cn or trustDirection are skipped entirely.
                     if (string.IsNullOrEmpty(neBiosName) || string.IsNullOrEmpty(directionValue))
                     {
                         _logger.LogError("Found invalid 'cn' or 'trustDirection' attribute.");
                         return;
                     }

                     string neDomainName = null;

                     if (ldapEntry.Attributes.Contains("flatName"))
                     {
                         neDomainName = (string)ldapEntry.Attributes["flatName"].GetValues(Type.GetType("System.String"))[0];
                     }
                     // A missing flatName is only logged; the entry is still added below with a
                     // null second item.
                     if (string.IsNullOrEmpty(neDomainName))
                     {
                         _logger.LogError("Found invalid 'flatName' attribute.");
                     }
                     // Only an exact "3" passes, e.g. "1" or "2" entries are dropped. The
                     // lowercased cn goes into the dnsDomainName slot.
                     if (string.Equals(directionValue, BiDirection)) //from the Bidirect value, we know its the outside domain that trusts us, the inside
                     {
                         //in this scenario we add only netbios names of domains, so might be TRUE only one param
                         res.Add((neBiosName.ToLowerInvariant(), neDomainName?.ToLowerInvariant()));
                         _logger.LogInformation("Add trusted domain: {cn}", neBiosName.AsNotPii());
                     }
                 }, null,
                 token: token);
            return res;
        }

        public bool IsConnectionAlive()
        {
            // Does not contact the server, so it still returns true after Dispose or after the
            // server drops the connection.
            return _ldapConnection != null;
        }

        /// <summary>
        /// Searches under the cached default naming context. The int scope is cast directly to
        /// SearchScope (0 Base, 1 OneLevel, 2 Subtree). An empty filter returns an empty list
        /// without querying. T must be SearchResultEntry or a base type; otherwise the cast fails
        /// inside the callback and is wrapped by SearchInternalAsync.
        /// </summary>
        public virtual async Task<IEnumerable<T>> SearchAsync<T>(string filter, string[] attributes, int scope, int? pageSize, CancellationToken token = default)
        {
            var results = new List<T>();
            if (string.IsNullOrEmpty(filter))
            {
                _logger.LogWarning("LDAP search has empty filter");
                return results;
            }

            await SearchInternalAsync(_ldapConnectConfig.DefaultNameContext, filter, attributes, ldapEntry =>
            {
                results.Add((T)(object)ldapEntry);
            }, pageSize, (SearchScope)scope, token: token);

            // The filter and attribute list are logged as PII, and the domain name and count as
            // non-PII.
            _logger.LogDebug("LDAP search in domain {ldapConfigDefaultDomainName} with filter: {filter}, attributes: {attributes} returned {resultsCount} results.",
                _ldapConfig.DefaultDomainName.AsNotPii(),
                filter.AsPii(), string.Join(',', attributes).AsPii(), results.Count.AsNotPii());
            return results;
        }

    }
}
