/*
 * Data manager entries. Top-level items carry a tooltip and a nested array of menu items, while
 * menu items carry only an index and a label. Both types share these two members through
 * IDataManagerItemDescription, so code can handle either kind through that interface.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public sealed class DataManagerItemDescription : MarshalByRefObject, IDataManagerItemDescription
    {
        public int Index { get; set; }
        public string Label { get; set; }
        public string Tooltip { get; set; }
        public DataManagerMenuItemDescription[] MenuItems { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public sealed class DataManagerMenuItemDescription : MarshalByRefObject, IDataManagerItemDescription
    {
        public int Index { get; set; }
        public string Label { get; set; }
    }
}
