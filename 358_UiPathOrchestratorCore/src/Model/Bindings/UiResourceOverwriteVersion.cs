using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Bindings
{
    /// <summary>
    /// A version of the resource overwrites (bindings) of a process.
    /// </summary>
    public class UiResourceOverwriteVersion : Entity<long>
    {
    }
}
