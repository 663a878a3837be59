/*
 * Carries one insights request, with its options, as the argument passed to a background handler.
 */
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;

public class InsightsRequestHandlerArgs
{
    public InsightsRequestApiDto InsightsRequest { get; set; }
}
