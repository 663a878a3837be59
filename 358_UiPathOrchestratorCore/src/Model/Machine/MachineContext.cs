namespace UiPath.Orchestrator.Core.Model.Machine
{
    /// <summary>
    /// The machine a robot runs on, as it reported itself.
    /// </summary>
    public class MachineContext
    {
        public string HostMachineName { get; set; }
    }
}
