/*
 * Names one capability an activity requires and whether it is implemented.
 */
namespace UiPath.Studio.Orchestrator.TypeCache.Models;

public class CapabilityDto
{
    public string Name { get; set; }

    public bool IsImplemented { get; set; }
}
