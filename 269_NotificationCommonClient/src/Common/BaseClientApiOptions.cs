/*
 * Settings that client APIs share: a base URL and a URL prefix.
 */
namespace Notification.Common.Client.Common
{
    public class BaseClientApiOptions
    {
        public string BaseUrl { get; set; }
        public string UrlPrefix { get; set; }
    }
}
