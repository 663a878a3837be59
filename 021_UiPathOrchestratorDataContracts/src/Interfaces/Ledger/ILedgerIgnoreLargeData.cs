namespace UiPath.Orchestrator.DataContracts.Interfaces.Ledger;

/// <summary>
/// An event whose large fields (arguments, item data) can be left out of what is sent.
/// </summary>
public interface ILedgerIgnoreLargeData
{
    void IgnoreLargeData(bool ignoreLargeData);
}
