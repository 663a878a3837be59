/*
 * Holds the data needed to create a defect in the background. It ties a test management defect,
 * project and test case log to a Jira issue's numeric id and key, and adds a name, description and
 * linked requirement ids.
 */
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;

public class JiraCreateDefectBackgroundTaskArgs
{
    public Guid Id { get; set; }
    public Guid ConnectionId { get; set; }
    public int JiraId { get; set; }
    public string JiraKey { get; set; }
    public Guid TmDefectId { get; set; }
    public Guid TmProjectId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public IEnumerable<Guid> LinkedRequirements { get; set; }
    public Guid TmTestCaseLogId { get; set; }
}
