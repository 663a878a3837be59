/*
 * Command naming, by Id, the insights request to remove.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Reporting.Abstractions.Commands;

public class DeleteInsightsRequest : CommandBase
{
    public Guid Id { get; set; }
}
