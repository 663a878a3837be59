/*
 * Task outcomes and phases. Fail has the value 0 and so is the default.
 */
namespace UiPath.Platform.Ledger.Common
{
    public enum LedgerTaskStatus
    {
        Fail,
        Success,
        Created,
        Running,
    }
}
