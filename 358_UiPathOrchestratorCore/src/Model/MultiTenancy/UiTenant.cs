using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.MultiTenancy
{
    /// <summary>
    /// A tenant of the orchestrator.
    /// </summary>
    public class UiTenant : Entity<int>
    {
        public string Name { get; set; }
    }
}
