/*
 * Identifies the current tenant, solution and project as strings.
 */
namespace System.Activities.ViewModels.Interfaces;

public interface IUserDesignContext
{
    string TenantId { get; }

    string SolutionId { get; }

    string ProjectId { get; }
}
