/*
 * Enabled flag, settable component id and read-only instance id for a ledger component.
 */
namespace UiPath.Platform.Ledger.Config.Interfaces
{
    public interface IComponentConfig
    {
        bool Enabled { get; set; }
        string ComponentId { get; set; }
        string InstanceId { get; }
    }
}
