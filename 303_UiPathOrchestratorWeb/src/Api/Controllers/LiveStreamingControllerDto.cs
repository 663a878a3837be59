/*
 * Request bodies that each carry one required job GUID to start or stop live streaming.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace UiPath.Orchestrator.Web.Api.Controllers;

public class LiveStreamingStartRequestDto
{
    [Required]
    public Guid JobKey { get; set; }
}

public class LiveStreamingStopRequestDto
{
    [Required]
    public Guid JobKey { get; set; }
}
