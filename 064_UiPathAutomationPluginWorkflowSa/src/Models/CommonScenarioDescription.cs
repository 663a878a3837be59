/*
 * A labelled tree node whose children are descriptions of the same type, so scenarios can nest to
 * any depth.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    [ExcludeFromCodeCoverage]
    public sealed class CommonScenarioDescription : MarshalByRefObject
    {
        public string Label { get; set; }
        public CommonScenarioDescription[] Children { get; set; }
    }
}
