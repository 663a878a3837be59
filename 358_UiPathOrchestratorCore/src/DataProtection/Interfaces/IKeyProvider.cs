namespace UiPath.Orchestrator.Core.DataProtection.Interfaces
{
    /// <summary>
    /// The orchestrator's key provider: the data-protection key provider (part 010) as the
    /// orchestrator's services take it.
    /// </summary>
    public interface IKeyProvider : UiPath.DataProtection.IKeyProvider
    {
    }
}
