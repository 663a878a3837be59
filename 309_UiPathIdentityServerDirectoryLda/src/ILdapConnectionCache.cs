/*
 * Holds LDAP connection settings loaded from a config string and LdapConfig, and answers domain
 * listings, per-domain config lookups and DNS/NetBIOS name conversions, these last through
 * bool-returning Try methods.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Directory.LdapAD;

public interface ILdapConnectionCache
{
    Task LoadConnectionConfigsAsync(string config, LdapConfig ldapConfig, bool enableDcDiscovery, bool discoveryRequired = false, CancellationToken token = default);
    IEnumerable<DomainInfo> GetAllDomains();
    LdapDomainConfig GetLdapDomainConfig(LdapConfig config, string domainName);
    bool TryConvertDomainToNetbios(string domain, out string netbiosName);
    bool TryConvertNetbiosToDomain(string netbiosName, out string domain);
}
