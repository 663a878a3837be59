using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model
{
    /// <summary>
    /// A group of robots that a release runs on.
    /// </summary>
    public class UiEnvironment : FullAuditedEntity<long>
    {
        public string Name { get; set; }

        public virtual System.Collections.Generic.ICollection<Robot.UiRobot> Robots { get; set; } = new System.Collections.Generic.List<Robot.UiRobot>();
    }
}
