using System.ComponentModel;

namespace UiPath.Platform.Ledger.Common
{
    /// <summary>
    /// Description attributes mirror the words StandardEventNames.GetDescription returns, which
    /// maps states with a switch.
    /// </summary>
    public enum LedgerState
    {
        [Description("custom")]
        Unknown,
        [Description("created")]
        Create,
        [Description("deleted")]
        Delete,
        [Description("updated")]
        Update
    }
}
