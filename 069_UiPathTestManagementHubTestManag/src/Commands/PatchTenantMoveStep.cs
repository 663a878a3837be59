using System;
using Microsoft.AspNetCore.JsonPatch;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Command carrying a JSON Patch for one tenant move step, addressed by Id; the patch must leave
/// the step's key untouched.
/// </summary>
public class PatchTenantMoveStep : CommandBase
{
    public Guid Id { get; set; }

    /// <summary>
    /// The patch to apply to the TenantMoveStep.
    /// </summary>
    /// <example>
    /// {
    ///   "patch": [
    ///     { "op": "setProperty", "path": "/Name", "value": "Completed" }
    ///   ]
    /// }
    /// </example>
    /// <remarks>This patch must not update the PK or changes that effectively modify an entity PK.</remarks>
    public JsonPatchDocument<TenantMoveStepDto> Patch { get; set; }
}
