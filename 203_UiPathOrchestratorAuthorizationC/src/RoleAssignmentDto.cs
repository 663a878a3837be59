/*
 * Holds one role assignment as init-only values: a role, a principal's Guid and type, and a scope.
 */
using System;

namespace UiPath.Orchestrator.Authorization.Common.LedgerEvent;

public class RoleAssignmentDto
{
    public string RoleName { get; init; }
    public Guid SecurityPrincipalId { get; init; }
    public string PrincipalType { get; init; }
    public string Scope { get; init; }
}
