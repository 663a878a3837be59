/*
 * Adds the override's own id to the fields of CreateTestResultOverride.
 */
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTestResultOverride : CreateTestResultOverride
{
    public Guid Id { get; set; }
}
