/*
 * Request updating one tenant move step by id, with its name, state and arguments all as strings.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UpdateTenantMoveStepRequest
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string State { get; set; }
    public string Arguments { get; set; }
}
