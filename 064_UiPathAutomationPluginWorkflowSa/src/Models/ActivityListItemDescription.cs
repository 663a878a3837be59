/*
 * A single activity entry pairing its name with its category; it is returned by both activity-list
 * queries.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    using System;

    public sealed class ActivityListItemDescription : MarshalByRefObject
    {
        public string Name { get; set; }

        public string Category { get; set; }
    }
}
