/*
 * Holds absolute and unused-time cache expiry values as unparsed strings.
 */
namespace Notification.Common.Client.Dto
{
    public class CacheExpirySettings
    {
        public string AbsoluteExpireTime { get; set; }
        public string UnusedExpireTime { get; set; }
    }
}
