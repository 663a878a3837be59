/*
 * Sealed entity command changing a custom field definition's default value and value hints, found
 * by id.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public sealed class UpdateCustomFieldDefinition : BaseEntityCommand
{
    public Guid Id { get; set; }
    public string DefaultValue { get; set; }
    public string ValueHints { get; set; }
}
