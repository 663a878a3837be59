/*
 * A toolbox category: its display name plus a filter string.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    using System;

    public sealed class CategoryDescription : MarshalByRefObject
    {
        public string Name { get; set; }

        public string FilterString { get; set; }
    }
}
