/*
 * Declares a paired load and save of a UsageHistory object.
 */
namespace UiPath.Studio.Shell.Services.Interfaces
{
    public interface IUsageHistoryService
    {
        UsageHistory LoadUsageHistory();
        void SaveUsageHistory(UsageHistory usageHistory);
    }
}
