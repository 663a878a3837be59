/*
 * One recorded step of a tenant move, with its name, state and arguments held as plain strings. It
 * has no JSON attributes, so any JSON uses the property names as they stand.
 */
using System;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TenantMoveStepDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string State { get; set; }

        public string Arguments { get; set; }

        public DateTime Created { get; set; }
    }
}
