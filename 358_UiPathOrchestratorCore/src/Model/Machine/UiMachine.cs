using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Machine
{
    /// <summary>
    /// A machine (or machine template) that robots run on.
    /// </summary>
    public class UiMachine : FullAuditedEntity<long>
    {
    }
}
