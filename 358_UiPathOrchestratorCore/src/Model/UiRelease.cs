using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model
{
    /// <summary>
    /// A process: a package version deployed to a folder.
    /// </summary>
    public class UiRelease : FullAuditedEntity<long>
    {
        public Guid Key { get; set; }

        public string Name { get; set; }

        public long? OrganizationUnitId { get; set; }

        public string ProcessKey { get; set; }

        public string ProcessVersion { get; set; }

        public long? EnvironmentId { get; set; }

        public virtual UiEnvironment Environment { get; set; }
    }
}
