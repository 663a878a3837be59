/*
 * Contract pairing an audit component with its configurator and a flag for folder context.
 */
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Audit.Configuration
{
    public interface IAuditorComponent
    {
        AuditComponent Component { get; }
        IAuditorComponentConfigurator ComponentConfigurator { get; }
        bool HasFolderContext { get; }
    }
}
