/*
 * Holds one queue's details as plain settable properties, with no logic or validation of its own.
 */
using System.Collections.Generic;
using UiPath.Orchestrator.Application.Dto.Queues;

namespace UiPath.Orchestrator.Monitoring.Api.Dto;

public class QueueDetailsDto
{
    public string QueueName { get; set; }
    public string
        ReleaseName
    { get; set; }
    public List<QueueItemDataDto> Items { get; set; }
    public int
        RunningRobots
    { get; set; }

    /// <summary>
    /// An int in seconds, so it cannot hold fractional seconds.
    /// </summary>
    public int AhtInSeconds { get; set; }
}
