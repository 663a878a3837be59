/*
 * Names one capability an activity may require and whether it is implemented.
 */
namespace UiPath.Studio.Workflow.ProjectActivities.TypeCache.Models
{
    public class CapabilityDto
    {
        public string Name { get; set; }
        public bool IsImplemented { get; set; }
    }
}
