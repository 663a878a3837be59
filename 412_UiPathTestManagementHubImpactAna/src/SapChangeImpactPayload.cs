using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ImpactAnalysis.Abstractions.Events;

/// <summary>
/// A change-impact report (raw JSON in Payload) found for a test case of a project.
/// </summary>
public class SapChangeImpactPayload :EventBase
{
    public Guid TestCaseId { get; set; }

    public Guid ProjectId { get; set; }

    public string Payload { get; set; }
}
