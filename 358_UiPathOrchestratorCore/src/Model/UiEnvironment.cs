using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model
{
    /// <summary>
    /// A group of robots that a release runs on.
    /// </summary>
    public class UiEnvironment : FullAuditedEntity<long>
    {
        public string Name { get; set; }
    }
}
