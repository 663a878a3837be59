/*
 * Commands for connectors: an abstract base that carries TmProjectId for project-aware commands,
 * and a command that creates a defect tied to a test case log, a project and linked requirements.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Commands
{
    public abstract class BaseProjectAwareCommand : CommandBase, IConnectorProjectAware
    {
        public Guid TmProjectId { get; set; }
    }
    
    public class CreateConnectorDefect : DomainCommandBase
    {
        public Guid Id { get; set; }

        public Guid TestCaseLogId { get; set; }

        /// <summary>
        /// Overrides the base Domain member with a settable auto-property, so each command instance
        /// carries its own domain.
        /// </summary>
        public override string Domain { get; set; }

        public Guid ProjectId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public IEnumerable<Guid> LinkedRequirements { get; set; }
    }
}
