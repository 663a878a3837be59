/*
 * Declares what one LDAP connection offers: typed searches taking a filter, attribute list,
 * numeric scope and optional page size, site discovery, group lookup for a user DN, and listings
 * of forest and trusted domains as DNS and NetBIOS name pairs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Directory.LdapAD;

public interface ILdapClient : IDisposable
{
    string DcUrl { get; }
    /// <summary>
    /// The scope is a plain int, not an enum, and a null pageSize gives no page size at all.
    /// </summary>
    Task<IEnumerable<T>> SearchAsync<T>(string filter, string[] attributes, int scope, int? pageSize = null, CancellationToken cancellationToken = default);
    Task<(string currentSite, string nextClosestSite)> DiscoverSiteAsync(string domain);
    Task<IEnumerable<string>> SearchMemberGroupIdsAsync(string userDN, CancellationToken token = default);
    Task<IEnumerable<(string dnsDomainName, string netbiosDomainName)>> GetAllDomainsInForestAsync(CancellationToken token = default);
    /// <summary>
    /// Each entry also carries a root domain name.
    /// </summary>
    Task<IEnumerable<(string dnsDomainName, string netbiosDomainName, string rootDomainName)>> GetAllDomainsInTrustedForestAsync(CancellationToken token = default);
    Task<IEnumerable<(string dnsDomainName, string netbiosDomainName)>> GetAllTrustedDomainsAsync(CancellationToken token = default);
    bool IsConnectionAlive();
    Task InitConnectionAsync();
}
