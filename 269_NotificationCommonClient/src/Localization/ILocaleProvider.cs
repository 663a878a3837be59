/*
 * Contract for storing and reading a locale string for each user asynchronously.
 */
using System.Threading.Tasks;

namespace Notification.Common.Client.Localization
{
    public interface ILocaleProvider
    {
        Task SetLocaleAsync(string userId, string locale);
        Task<string> GetLocaleAsync(string userId);
    }
}
