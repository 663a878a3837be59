/*
 * Holds the settings shared by the extension method and the middleware; DefaultScheme is set only
 * once Enabled is confirmed.
 */
namespace Security.CustomCookie.Authentication
{
    internal class CustomCookieAuthOptions
    {
        public bool Enabled { get; set; }
        public string CookieName { get; set; } = "CORPSSOCOOKIE";
        public bool CacheToApplicationCookie { get; set; }
        public string DefaultScheme { get; set; }
    }
}
