/*
 * Polling settings for one connection, with no JSON attributes. LastRequirementsPolling is
 * nullable, like the matching database column, so it can be empty when no time has been stored.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;

using System;
using System.Collections.Generic;

using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;

public class RedminePollingConfigurationDto
{
    public int ProjectId { get; set; }

    public RedmineTrackerDto DefectType { get; set; }

    public IEnumerable<RedmineTrackerDto> RequirementType { get; set; }

    public int PollingInterval { get; set; }

    public DateTime? LastRequirementsPolling { get; set; }
}
