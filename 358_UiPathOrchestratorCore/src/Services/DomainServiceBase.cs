using Abp.Domain.Services;

namespace UiPath.Orchestrator.Core.Services
{
    /// <summary>
    /// Base of the orchestrator's domain services (logger, unit-of-work manager, settings).
    /// </summary>
    public abstract class DomainServiceBase : DomainService
    {
    }
}
