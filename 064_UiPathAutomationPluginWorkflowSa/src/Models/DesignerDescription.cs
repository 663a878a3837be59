/*
 * An open designer, identified by an id and the path of its file.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public sealed class DesignerDescription : MarshalByRefObject
    {
        public string Id { get; set; }

        public string Path { get; set; }
    }
}
