/*
 * Stores each user's locale as a string in a distributed cache and reads it back. The key is the
 * prefix plus the user id, for example Locale_42 for user 42. When nothing is stored, it returns
 * DefaultLocale.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;

namespace Notification.Common.Client.Localization
{
    public class CachedLocaleProvider : ILocaleProvider
    {
        private readonly IDistributedCache cache;
        private const string KeyPrefix = "Locale_";

        public CachedLocaleProvider(IDistributedCache cache)
        {
            this.cache = cache;
        }

        public async Task<string> GetLocaleAsync(string userId)
        {
            var locale = await cache.GetStringAsync(LocaleKey(userId));
            // A missing or empty entry gives the default, so an unknown user gets en.
            return string.IsNullOrEmpty(locale) ? Constants.DefaultLocale : locale;
        }

        public async Task SetLocaleAsync(string userId, string locale)
        {
            // No entry options are passed, so the entry has no expiry set here.
            await cache.SetStringAsync(LocaleKey(userId), locale);
        }

        private static string LocaleKey(string userId)
        {
            return KeyPrefix + userId;
        }
    }
}
