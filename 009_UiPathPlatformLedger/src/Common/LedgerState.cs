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
        Update,
        // The name the orchestrator's bulk deletes give the deleted state.
        Deleted = Delete,
        // The names the ledger's EF6 and EF Core layers give the states of a tracked entity.
        Added = Create,
        New = Create,
        Modified = Update,
        Unchanged = Unknown
    }
}
