/*
 * Event message for a test set from an external Source, carrying ProjectId, Name, Description,
 * ExternalTestSetId and an EnableCoverage flag. Unlike its neighbours it has no JsonProperty
 * attributes, so it relies on the serializer's defaults.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ExternalTestSetCreated : EventBase
{
    public Guid ProjectId { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public Source Source { get; set; }

    public Guid ExternalTestSetId { get; set; }

    public bool EnableCoverage { get; set; }
}
