using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Robot
{
    /// <summary>
    /// A robot that runs processes.
    /// </summary>
    public class UiRobot : FullAuditedEntity<long>
    {
        public string Name { get; set; }

        /// <summary>
        /// The robot's key, as its sessions carry it.
        /// </summary>
        public string LicenseKey { get; set; }

        public virtual Machine.UiMachine Machine { get; set; }
    }
}
