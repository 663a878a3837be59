/*
 * The root of a popup menu: an array of top-level nested menu items.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public sealed class PopupMenuDescription : MarshalByRefObject
    {
        public NestedMenuItemDescription[] MenuItems { get; set; }
    }
}
