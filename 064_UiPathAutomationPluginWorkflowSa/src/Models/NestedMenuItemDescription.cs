/*
 * A recursive menu tree in which each node can hold child nodes; nodes can be separators or
 * disabled. The internal subclass adds a link to the Studio menu item a node describes.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class NestedMenuItemDescription : MarshalByRefObject
    {
        public string Label { get; set; }
        public string Key { get; set; }
        public int Index { get; set; }
        public bool IsSeparator { get; set; }
        public bool IsEnabled { get; set; }
        public NestedMenuItemDescription[] Children { get; set; }
    }

    [ExcludeFromCodeCoverage]
    internal sealed class NestedMenuItemDescriptionInternal : NestedMenuItemDescription
    {
        /// <summary>
        /// Internal, so the Studio menu item stays inside this assembly while the public
        /// description is passed out.
        /// </summary>
        internal Studio.Contracts.Desktop.NestedMenuItem ActualMenuItem { get; set; }
    }
}
