/*
 * Fetches the trackers that a Redmine server offers, using the parameters in the fetch command.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Redmine.Connector.Services;

public interface IRedmineRestService
{
    public Task<IEnumerable<RedmineTrackerDto>> GetTrackersAsync(FetchTrackersFromRedmine fetchRedmineTrackers);
}
