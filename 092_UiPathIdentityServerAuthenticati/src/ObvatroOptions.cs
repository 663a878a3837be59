/*
 * These settings are bound from configuration, but DefaultScheme is always overwritten with the
 * caller's scheme after binding.
 */
namespace UiPath.IdentityServer.Authentication.Obvatro
{
    internal class ObvatroOptions
    {
        public bool Enabled { get; set; }
        public string CookieName { get; set; } = "SMBCJINTRA";
        public bool CacheToApplicationCookie { get; set; }
        public string DefaultScheme { get; set; }
    }
}
