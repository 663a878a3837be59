/*
 * A data manager snapshot made of a workspace entry and three categories; Misc.WithIndex skips any
 * null part and numbers the rest in the order workspace, resources, saved values, variables.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    [ExcludeFromCodeCoverage]
    public sealed class DataManagerDescription: MarshalByRefObject
    {
        public DataManagerItemDescription Workspace { get; set; }
        public DataManagerCategoryItemDescription Resources { get; set; }
        public DataManagerCategoryItemDescription SavedValues { get; set; }
        public DataManagerCategoryItemDescription Variables { get; set; }
    }
}
