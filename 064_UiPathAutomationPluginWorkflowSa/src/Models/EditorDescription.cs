/*
 * An editor for one activity property. It records the targeted property, that property's current
 * value, and an index that other calls use to refer to this editor.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public sealed class EditorDescription : MarshalByRefObject
    {
        public string TargetProperty { get; set; }
        public string CurrentValue { get; set; }
        public int Index { get; set; }
    }
}
