/*
 * Command setting one custom field value, held as a string, by id.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateCustomFieldValue : CommandBase
{
    public Guid Id { get; set; }
    public string Value { get; set; }
}
