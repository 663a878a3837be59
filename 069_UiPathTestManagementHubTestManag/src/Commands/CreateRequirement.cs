/*
 * Command creating a requirement under a container in a project, with a foreign reference string
 * and a linked connector requirement id.
 */
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateRequirement : BaseEntityCommand, IProjectAware
{
    public Guid ProjectId { get; set; }
    public Guid ContainerId { get; set; }
    public string ForeignReference { get; set; }
    public Guid ConnectorRequirementId { get; set; }
}
