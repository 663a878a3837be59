/*
 * One data manager category with a label, a tooltip and its items; Misc.WithIndex fills Index in
 * visit order.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    [ExcludeFromCodeCoverage]
    public sealed class DataManagerCategoryItemDescription : MarshalByRefObject, IDataManagerItemDescription
    { 
        public int Index { get ; set; }
        public string Label { get; set; }
        public string Tooltip { get; set; }
        public DataManagerItemDescription[] Items { get; set; }
    }
}
