/*
 * Entity bound to one tenant through a non-nullable Guid.
 */
namespace UiPath.TestManagementHub.Common.Domain;

public interface ITenantAware
{
    Guid TenantId { get; set; }
}
