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

        /// <summary>
        /// The user the robot runs as; a user has at most one attended and one unattended robot.
        /// </summary>
        public long? UserId { get; set; }

        /// <summary>
        /// The login the robot signs in with ("domain\name").
        /// </summary>
        public string Username { get; set; }

        public DataContracts.RobotType Type { get; set; }

        public DataContracts.RobotHostingType HostingType { get; set; }

        /// <summary>
        /// The robot's license comes from outside the orchestrator.
        /// </summary>
        public bool IsExternalLicensed { get; set; }

        /// <summary>
        /// The robot's execution settings, as JSON.
        /// </summary>
        public string ExecutionSettings { get; set; }
    }
}
