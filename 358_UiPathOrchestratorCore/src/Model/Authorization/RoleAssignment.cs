/*
 * Records one role, by normalized name, held by a security principal of a given user type,
 * optionally limited to a folder. Only Id is settable after initialization.
 */
using System;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Authorization;

public class RoleAssignment
{
    public long Id { get; set; }
    public string RoleNormalizedName { get; init; }
    public Guid SecurityPrincipalId { get; init; }
    public UserType SecurityPrincipalType { get; init; }
    public Guid? FolderId { get; init; }
    public DateTime TimeStamp { get; init; }
}
