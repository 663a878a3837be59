/*
 * Returns the list of role assignments that failed, as strings.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class AssignRoleResultDto
{
    public IList<string> FailedAssignments { get; set; }
}
