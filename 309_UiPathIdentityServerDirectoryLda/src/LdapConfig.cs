/*
 * Holds the settings for reaching an LDAP directory: default domain, bind identity, SSL and
 * Kerberos switches, and per-domain connection, wait, lifetime and retry limits.
 */
namespace UiPath.IdentityServer.Directory.LdapAD;

public class LdapConfig
{
    public string DefaultDomainName { get; set; }
    public string BindDn { get; set; }
    public string BindCredentials { get; set; }
    public bool SslEnabled { get; set; }
    public int MaxConnectPerDomain { get; set; } = 800;
    public int MaxWaitInSec { get; set; } = 20;
    public int MaxClientLifeTimeInSec { get; set; } = 120;
    public int MaxRetry { get; set; } = 3;
    public bool UseKerberosAuth { get; set; }
}
