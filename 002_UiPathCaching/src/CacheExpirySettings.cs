/*
 * Holds entry lifetimes as strings of whole seconds, which the stores parse.
 */
namespace UiPath.Caching;
public class CacheExpirySettings
{
   public string AbsoluteExpireTime { get; set; } = "3600";
   public string UnusedExpireTime { get; set; } = "600";
}
