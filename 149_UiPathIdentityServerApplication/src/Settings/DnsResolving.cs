/*
 * Holds one flag for DNS resolving, which is on by default.
 */
namespace UiPath.IdentityServer.Application.Settings
{
    public class DnsResolving
    {
        public bool EnableDnsResolving { get; set; } = true;

    }
}
