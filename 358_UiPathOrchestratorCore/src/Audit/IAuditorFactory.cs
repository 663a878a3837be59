/*
 * Creates an auditor from its info and its configuration.
 */
using UiPath.Orchestrator.Core.Audit.Configuration;

namespace UiPath.Orchestrator.Core.Audit
{
    public interface IAuditorFactory
    {
        IAuditor CreateAuditor(AuditorInfo info, IAuditorConfiguration config);
    }
}
