using Abp.Dependency;
using UiPath.Orchestrator.Core.Audit.Configuration;

namespace UiPath.Orchestrator.Core.Audit
{
    /// <summary>
    /// Creates the auditor that the application layer registers for IAuditor, handing it the info
    /// and configuration by their names; its store comes from the container.
    /// </summary>
    public class AuditorFactory : IAuditorFactory, ITransientDependency
    {
        private readonly IIocResolver _iocResolver;

        public AuditorFactory(IIocResolver iocResolver)
        {
            _iocResolver = iocResolver;
        }

        public IAuditor CreateAuditor(AuditorInfo info, IAuditorConfiguration config)
        {
            return _iocResolver.Resolve<IAuditor>(new { info, config });
        }
    }
}
