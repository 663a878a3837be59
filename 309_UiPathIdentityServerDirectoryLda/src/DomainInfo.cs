/*
 * Pairs a domain's name with its NetBIOS name as two settable properties.
 */
namespace UiPath.IdentityServer.Directory.LdapAD
{
    public class DomainInfo
    {
        public string Name { get; set; }
        public string NetbiosName { get; set; }
    }
}
